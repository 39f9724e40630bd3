/*
 * Builds the mission map. Start caches each area's spawn points, shows the saved gold and candy
 * totals, and then fills or refreshes the mission slots in the level manager, creating one map
 * button per mission. A button click stores the chosen scene and its level info and opens the
 * start popup. StartMissionClicked then loads that scene. missionCount is set in Start before any
 * mission is generated, and the scene-id, boss-check and generation loops read it as the number of
 * slots, starting at index 0.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ImageData
{
	public EScenes sceneId;
	public Sprite[] buttonImages;
	public Sprite popupImage;
}

public class MapController : MonoBehaviour
{
	public GameObject canvasParent;
	public RootPoint BarnyardRootPoint;
	public RootPoint SwampRootPoint;
	public RootPoint CrystalMineRootPoint;
	/// <summary>
	/// Copied from the root points in Start and used to place map buttons.
	/// </summary>
	private SpawnPoint [] barnyardSpawnPoint;
	private SpawnPoint[] swampSpawnPoint;
	private SpawnPoint[] crystalSpawnPoint;
	[SerializeField] private GameObject objStartMission;
	[SerializeField] private Text totalGoldCoins;
	[SerializeField] private Text totalCandy;
	[SerializeField] private Text rewardCoins;
	[SerializeField] private Text rewardCandy;
	[SerializeField] private	Text rewardXp;
	[SerializeField] private Image imagePopupBanner;
	[SerializeField] private ImageData[] imageData;
	private int missionCount;
	private int sceneToPlay;
	private LevelBase levelBase;

	/// <summary>
	/// A missing reference is only logged, and setup goes on.
	/// </summary>
	void Start ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SHOW_ADS.ToString ())) {
			HeyzapController.controller.displayInterstitalAd ();
		}

		if (canvasParent == null) {
			Debug.Log ("Parent is NULL");
		}
		if (BarnyardRootPoint == null) {
			Debug.Log ("Barnyard Root is NULL");
		} else {
			barnyardSpawnPoint = BarnyardRootPoint.spawnPoints;
		}
		if (SwampRootPoint == null) {
			Debug.Log ("Swamp Root is NULL");
		} else {
			swampSpawnPoint = SwampRootPoint.spawnPoints;
		}
		if (CrystalMineRootPoint == null) {
			Debug.Log ("CrystalMine Root is NULL");
		} else {
			crystalSpawnPoint = CrystalMineRootPoint.spawnPoints;
		}
		if (totalGoldCoins == null) {
			Debug.Log ("Text is NULL");
		} else {
			totalGoldCoins.text = PlayerPrefsPlus.Instance.GetString (EKeys.KEY_TOTAL_GOLDCOIN.ToString ());
		}
		if (totalCandy == null) {
			Debug.Log ("Text is NULL");
		} else {
			totalCandy.text = PlayerPrefsPlus.Instance.GetString (EKeys.KEY_TOTAL_CANDY.ToString ());
		}
		if (objStartMission == null) {
			Debug.Log ("Obj is NULL");
		}
		if (rewardCoins == null) {
			Debug.Log ("Text is NULL");
		}
		if (rewardCandy == null) {
			Debug.Log ("Text is NULL");
		}
		if (rewardXp == null) {
			Debug.Log ("Text is NULL");
		}
		if (imagePopupBanner == null) {
			Debug.Log ("Image is NULL");
		}
		if (imageData.Length <= 0) {
			Debug.Log ("Data is NULL");
		}

		// Must run before GenerateNewMissions, which reads missionCount through itself,
		// GetValidSceneId and isBossModeAvailable.
		missionCount = MissionCountToShow ();
		GenerateNewMissions ();
	}

	/// <summary>
	/// The enemy level is the player's current level. With fewer active missions than slots, each
	/// inactive slot in the first missionCount gets a fresh random mission, and active ones only
	/// get rewards recomputed. Otherwise only active slots are refreshed. Every mission handled
	/// here gets a button.
	/// </summary>
	private void GenerateNewMissions ()
	{
		// NOTE: Generate new Mission Data and set to LevelManager;
		int _enemyLevel = PlayerPrefsPlus.Instance.GetInt (EKeys.KEY_PLAYER_LEVEL.ToString ());
		int _activeMissions = GameManager.Instance.LevelManagerRef.GetActiveMissions (missionCount);
		Debug.Log ("ActiveMissions: " + _activeMissions + " MissionCount: " + missionCount);
		if (_activeMissions < missionCount) {
			for (int i = 0; i < missionCount; i++) {
				LevelBase _levelBase = GameManager.Instance.LevelManagerRef.GetLevelInfoByIndex (i);
				if (!_levelBase.isActive) {
					_levelBase.Reset ();
					_levelBase.sceneId = (EScenes)GetValidSceneId ();
					_levelBase.enemyLevel = _enemyLevel;
					_levelBase.levelMode = (ELevelMode)GetValidLevelMode ();
					if (_levelBase.levelMode == ELevelMode.LEVEL_MODE_SURVIVAL) {
						// Survival length is 60 plus sqrt(10π)≈5.605 times the enemy level,
						// truncated: level 4 gives 60 + 22 = 82.
						_levelBase.survivalTimer = 60 + (int)(Mathf.Sqrt (10f * Mathf.PI) * _levelBase.enemyLevel);
					} else {
						_levelBase.survivalTimer = 0;
					}
					if (_levelBase.levelMode != ELevelMode.LEVEL_MODE_SURVIVAL) {
						// The integer Random.Range excludes its upper bound: at level 4, min is 6
						// and max is 9, so the count is 6 to 8.
						_levelBase.spawnCount = Random.Range (GetMinSpawnCount (), GetMaxSpawnCount ());
					} else {
						_levelBase.spawnCount = 0;
					}
					if (_levelBase.levelMode == ELevelMode.LEVEL_MODE_BOSSFIGHT) {
						_levelBase.isBossMode = true;
					} else {
						_levelBase.isBossMode = false;
					}
					Debug.Log ("MC:" + i + " Scene: " + _levelBase.sceneId + " Level: " + _levelBase.levelMode + " isBoss: " + _levelBase.isBossMode + " SpawnCount: " + _levelBase.spawnCount);
					_levelBase.hudPosition = GetValidHudPosition (_levelBase.sceneId);
					_levelBase.rewardCoins = GetRewardCoins (_enemyLevel, _levelBase.isBossMode);
					_levelBase.rewardCandy = GetRewardCandy (_enemyLevel, _levelBase.isBossMode);
					_levelBase.rewardXP = GetRewardXp (_enemyLevel, _levelBase.isBossMode);
					_levelBase.isPlaying = false;
					_levelBase.isActive = true;
					CreateButton (_levelBase.sceneId, _levelBase.levelMode, _levelBase.hudPosition);
				} else {
					_levelBase.enemyLevel = _enemyLevel;
					_levelBase.rewardCoins = GetRewardCoins (_enemyLevel, _levelBase.isBossMode);
					_levelBase.rewardCandy = GetRewardCandy (_enemyLevel, _levelBase.isBossMode);
					_levelBase.rewardXP = GetRewardXp (_enemyLevel, _levelBase.isBossMode);
					CreateButton (_levelBase.sceneId, _levelBase.levelMode, _levelBase.hudPosition);
				}
			}
		} else {
			for (int i = 0; i < missionCount; i++) {
				LevelBase _levelBase = GameManager.Instance.LevelManagerRef.GetLevelInfoByIndex (i);
				if (_levelBase.isActive) {
					_levelBase.enemyLevel = _enemyLevel;
					_levelBase.rewardCoins = GetRewardCoins (_enemyLevel, _levelBase.isBossMode);
					_levelBase.rewardCandy = GetRewardCandy (_enemyLevel, _levelBase.isBossMode);
					_levelBase.rewardXP = GetRewardXp (_enemyLevel, _levelBase.isBossMode);
					CreateButton (_levelBase.sceneId, _levelBase.levelMode, _levelBase.hudPosition);
				}
			}
		}
	}

	/// <summary>
	/// Loads the "ButtonMap" prefab from Resources, parents it under canvasParent at the given
	/// world position, and fills its "Button", "ImageLoc" and "TextMode" children.
	/// </summary>
	private void CreateButton (EScenes _sceneId, ELevelMode _mode, Vector2 _pos)
	{
		GameObject _button = Instantiate (Resources.Load ("ButtonMap")) as GameObject;
		_button.transform.SetParent (canvasParent.transform);
		_button.transform.position = _pos;
		_button.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
		Button _uiBtn = _button.transform.FindChild ("Button").GetComponent<Button> ();
		AddListner (_uiBtn, (int)_sceneId);
		Image _uiImage = _uiBtn.transform.FindChild ("ImageLoc").GetComponent<Image> ();
		_uiImage.sprite = GetValidButtonSprite (_sceneId);
		Text _uiText = _uiBtn.transform.FindChild ("TextMode").GetComponent<Text> ();
		_uiText.text = GetValidMode (_mode);
	}

	/// <summary>
	/// Each call makes a new closure over its own _val, so every button reports its own scene id.
	/// </summary>
	void AddListner (Button _btn, int _val)
	{
		_btn.onClick.AddListener (() => {
			PlayLevelClicked (_val);
		});
	}

	/// <summary>
	/// Returns null when no entry matches the scene.
	/// </summary>
	private Sprite GetValidButtonSprite (EScenes _sceneId)
	{
		Sprite _sprite = null;
		for (int i = 0; i < imageData.Length; i++) {
			if (imageData [i].sceneId == _sceneId) {
				int _index = Random.Range (0, imageData [i].buttonImages.Length);
				_sprite = imageData [i].buttonImages [_index];
				break;
			}
		}
		return _sprite;
	}

	private string GetValidMode (ELevelMode _mode)
	{
		// Stays null for modes other than the three listed.
		string _val = null;
		if (_mode.Equals (ELevelMode.LEVEL_MODE_KILLALL)) {
			_val = I2.Loc.ScriptLocalization.Get ("modekillall");
		} else if (_mode.Equals (ELevelMode.LEVEL_MODE_SURVIVAL)) {
			_val = I2.Loc.ScriptLocalization.Get ("modesurvival");
		} else if (_mode.Equals (ELevelMode.LEVEL_MODE_BOSSFIGHT)) {
			_val = I2.Loc.ScriptLocalization.Get ("modebossfight");
		}
		return _val;
	}

	private int GetMinSpawnCount ()
	{
		int _val = 0;
		int _level = PlayerPrefsPlus.Instance.GetInt (EKeys.KEY_PLAYER_LEVEL.ToString ());
		_val = 2 + (int)(Mathf.Sqrt (_level) * 2);
		return _val;
	}

	private int GetMaxSpawnCount ()
	{
		int _val = 0;
		int _level = PlayerPrefsPlus.Instance.GetInt (EKeys.KEY_PLAYER_LEVEL.ToString ());
		_val = 5 + (int)(Mathf.Sqrt (_level) * 2);
		return _val;
	}

	/// <summary>
	/// 30 plus level times π, truncated: level 4 gives 30 + 12 = 42.
	/// </summary>
	private int GetSurvivalTimer ()
	{
		int _val = 0;
		int _level = PlayerPrefsPlus.Instance.GetInt (EKeys.KEY_PLAYER_LEVEL.ToString ());
		_val = 30 + (int)(_level * Mathf.PI);
		return _val;
	}

	private Sprite GetValidPopupSprite (EScenes _sceneId)
	{
		Sprite _sprite = null;
		// Does not stop at a match, so the last matching entry wins, unlike GetBannerPopUpImage.
		for (int i = 0; i < imageData.Length; i++) {
			if (imageData [i].sceneId == _sceneId) {
				_sprite = imageData [i].popupImage;
			}
		}
		return _sprite;
	}

	/// <summary>
	/// Picks a value from 1 to missionCount and redraws whenever an active slot already uses it.
	/// Resetting i to 0 rescans every slot against the new value. With missionCount 3 the result is
	/// 1, 2 or 3, cast to EScenes by the caller.
	/// </summary>
	private int GetValidSceneId ()
	{
		int _val = 1 + Random.Range (0, missionCount);
		LevelBase[] _levelBase = GameManager.Instance.LevelManagerRef.GetAllLevelInfo ();
		int i = 0;
		while (i < missionCount) {
			if (_val == (int)_levelBase [i].sceneId) {
				if (_levelBase [i].isActive) {
					_val = 1 + Random.Range (0, missionCount);
					i = 0;
					continue;
				}
			}
			i++;
		}
		return _val;
	}

	/// <summary>
	/// Boss fight is chosen when the dream number is a multiple of 5 and no slot is already a boss
	/// mission. A dream of 0 also meets the modulo test.
	/// </summary>
	private int GetValidLevelMode ()
	{
		int _currDream = PlayerPrefsPlus.Instance.GetInt (EKeys.KEY_CURRENT_DREAM.ToString ());
		int _val = 0;
		if (_currDream % 5 == 0 && !isBossModeAvailable ()) {
			_val = (int)ELevelMode.LEVEL_MODE_BOSSFIGHT;
		} else if (_currDream > 0 && _currDream <= 2) {
			// Random.Range(0, 1) on ints always returns 0, so dreams 1 and 2 give only kill-all.
			_val = (int)ELevelMode.LEVEL_MODE_KILLALL + Random.Range (0, 1);
		} else if (_currDream > 2) {
			// Adds 0 or 1 to the kill-all value.
			_val = (int)ELevelMode.LEVEL_MODE_KILLALL + Random.Range (0, 2);
		}
		return _val;
	}

	/// <summary>
	/// A random spawn point of the scene's area. Any other scene yields Vector2.zero, and the
	/// point's z is dropped.
	/// </summary>
	private Vector2 GetValidHudPosition (EScenes _sceneId)
	{
		Vector2 _val = Vector2.zero;
		SpawnPoint _point = null;
		if (_sceneId == EScenes.SCENE_BARNYARD) {
			_point = barnyardSpawnPoint [Random.Range (0, barnyardSpawnPoint.Length)];
		} else if (_sceneId == EScenes.SCENE_SWAMP) {
			_point = swampSpawnPoint [Random.Range (0, swampSpawnPoint.Length)];
		} else if (_sceneId == EScenes.SCENE_CRYSTALMINE) {
			_point = crystalSpawnPoint [Random.Range (0, crystalSpawnPoint.Length)];
		}
		if (_point != null) {
			_val = _point.transform.position;
		}
		return _val;
	}

	/// <summary>
	/// True if any of the first missionCount slots is already a boss mission.
	/// </summary>
	private bool isBossModeAvailable ()
	{
		bool _available = false;
		LevelBase[] _levelInfo = GameManager.Instance.LevelManagerRef.GetAllLevelInfo ();
		for (int i = 0; i < missionCount; i++) {
			if (_levelInfo [i].isBossMode) {
				_available = true;
			}
		}
		return _available;
	}

	/// <summary>
	/// Dream 1 shows 1 mission, dreams 2–3 show 2, and above 3 show 3. Zero or negative shows none.
	/// </summary>
	public int MissionCountToShow ()
	{
		int _val = 0;
		int _currDream = PlayerPrefsPlus.Instance.GetInt (EKeys.KEY_CURRENT_DREAM.ToString ());
		if (_currDream > 0 && _currDream <= 1) {
			_val = 1;
		} else if (_currDream > 1 && _currDream <= 3) {
			_val = 2;
		} else if (_currDream > 3) {
			_val = 3;
		}
		return _val;
	}

	public void PlayLevelClicked (int _sceneId)
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		// The stored scene and level are what ShowStartMissionPopup and StartMissionClicked read.
		sceneToPlay = _sceneId;
		levelBase = GameManager.Instance.LevelManagerRef.GetLevelInfo (sceneToPlay);
		ShowStartMissionPopup ();
	}

	public void StartMissionClicked ()
	{
		// The scene loads only if the level manager accepts the level.
		if (GameManager.Instance.LevelManagerRef.SetLevelToPlay (sceneToPlay)) {
			if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
				SoundManager.Instance.PlaySfxOneShot (EGameSfx.SOUND_SFX_CLICK, 1f);
			}
			Fader.Instance.FadeAndLoad (sceneToPlay, true);
		}

	}

	private void ShowStartMissionPopup ()
	{
		objStartMission.SetActive (true);
		imagePopupBanner.sprite = GetBannerPopUpImage (sceneToPlay);
		rewardCoins.text = levelBase.rewardCoins.ToString ();
		rewardCandy.text = levelBase.rewardCandy.ToString ();
		rewardXp.text = levelBase.rewardXP.ToString ();
	}

	public void CloseMissionPopup ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		objStartMission.SetActive (false);
	}

	private Sprite GetBannerPopUpImage (int _scene)
	{
		Sprite _sprite = null;
		for (int i = 0; i < imageData.Length; i++) {
			if ((int)imageData [i].sceneId == _scene) {
				_sprite = imageData [i].popupImage;
				break;
			}
		}
		return _sprite;
	}

	/// <summary>
	/// The square root is truncated before the multiply. At level 4, sqrt(400)=20, so boss pays
	/// 750+1000=1750 and normal pays 250+900=1150.
	/// </summary>
	private int GetRewardCoins (int _level, bool _isBossMode)
	{
		int _val = 0;
		if (_isBossMode) {
			_val = 750 + (int)Mathf.Sqrt (_level * 100) * 50;
		} else {
			_val = 250 + (int)Mathf.Sqrt (_level * 100) * 45;
		}
		return _val;
	}

	private int GetRewardCandy (int _level, bool _isBossMode)
	{
		int _val = 0;
		if (_isBossMode) {
			_val = 1 + (int)Mathf.Sqrt (_level);
		} else {
			// Integer division: levels below 5 give sqrt(0), so normal missions pay 1 candy until
			// level 5.
			_val = 1 + (int)Mathf.Sqrt (_level / 5);
		}
		return _val;
	}

	private int GetRewardXp (int _level, bool _isBossMode)
	{
		int _val = 0;
		if (_isBossMode) {
			// Level 4 gives 50+20=70 for a boss and 10+20=30 for a normal mission.
			_val = 50 + (int)Mathf.Sqrt (_level * 100);
		} else {
			_val = 10 + (int)Mathf.Sqrt (_level * 100);
		}
		return _val;
	}

	public void BackClicked ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		Fader.Instance.FadeAndLoad ((int)EScenes.SCENE_MENU, false);	
	}
}
