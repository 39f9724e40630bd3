/*
 * Runs the main menu. Start plays the music, shows the saved gold and candy totals, and hides the
 * reset confirmation. SpawnArrow then moves the arrow to one of the menu points and starts only
 * that point's fade. The point differs from the one used last time, which GameManager keeps
 * between scene loads. Button handlers either fade to another scene or switch the settings,
 * languages, credits and help panels through SetScreen. bClicked blocks repeat presses of the
 * scene buttons and the settings button until settings is closed.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// One arrow spot: the point the arrow moves to and the image that fades while it is there.
/// </summary>
[System.Serializable]
public class MenuData
{
	public FadeInOutImage fadeImage;
	public RectTransform arrowPoints;
}

public class MenuController : MonoBehaviour
{
	#region enums

	/// <summary>
	/// Each value is an index into menuScreen, so the panels there must follow this order.
	/// </summary>
	private enum EMenuScreen
	{
		CANVAS_SETTINGS = 0,
		CANVAS_CREDITS,
		CANVAS_LANGUAGES,
		CANVAS_HELP
	}

	#endregion

	#region variables

	[SerializeField] private GameObject arrowRef;
	public MenuData[] menuDataList;
	public Text totalGoldCoins;
	public Text totalCandy;
	/// <summary>
	/// Set by a scene or settings button and cleared only by SettingsCloseClicked.
	/// </summary>
	private bool bClicked;
	[SerializeField] private GameObject[] menuScreen;
	[SerializeField] private GameObject messageScreenRef;
	[SerializeField] private SwitchImage switchMusicRef;
	[SerializeField] private SwitchImage switchSfxRef;

	#endregion


	void Start ()
	{
		GameManager.Instance.StartGameMusic ();
		if (arrowRef == null) {
			Debug.LogError ("Arrow is NULL");
		}
		if (menuDataList.Length <= 0) {
			Debug.Log ("Position is NULL");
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
		if (menuScreen.Length <= 0) {
			Debug.Log ("menuSCreen is NULL");
		}
		if (messageScreenRef == null) {
			Debug.Log ("MessageScreen is NULL");
		} else {
			messageScreenRef.SetActive (false);
		}
		if (switchMusicRef == null) {
			Debug.Log ("SwitchMusic is NULL");
		}
		if (switchSfxRef == null) {
			Debug.Log ("SwitchSfx is NULL");
		}

		SpawnArrow ();
	}


	/// <summary>
	/// Draws again until the index differs from GameManager.prevSpawnSelector, then saves it so the
	/// next visit also picks a new spot.
	/// </summary>
	private void SpawnArrow ()
	{
		int _spawnSelector = Random.Range (0, menuDataList.Length);
		while (GameManager.Instance.prevSpawnSelector == _spawnSelector) {
			_spawnSelector = Random.Range (0, menuDataList.Length);
		}
		arrowRef.transform.position = menuDataList [_spawnSelector].arrowPoints.transform.position;
		for (int i = 0; i < menuDataList.Length; i++) {
			if (i == _spawnSelector) {
				menuDataList [i].fadeImage.fadeState = EFade.FADE_START;
			} else {
				menuDataList [i].fadeImage.fadeState = EFade.FADE_STOP;
			}
		}
		GameManager.Instance.prevSpawnSelector = _spawnSelector;
	}

	/// <summary>
	/// Shows the chosen panel and hides all others. Passing false hides every panel.
	/// </summary>
	private void SetScreen (EMenuScreen _screen, bool _value)
	{
		for (int i = 0; i < menuScreen.Length; i++) {
			if (i == (int)_screen) {
				menuScreen [i].SetActive (_value);
			} else {
				menuScreen [i].SetActive (false);
			}
		}
	}

	#region buttons

	/// <summary>
	/// Once bClicked is set, more presses do nothing while the fade runs.
	/// </summary>
	public void RayClicked ()
	{
		if (!bClicked) {
			bClicked = true;
			if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
				SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
			}
			Fader.Instance.FadeAndLoad ((int)EScenes.SCENE_RAYGUNSHOP, false);
		}
	}

	public void PiggyClicked ()
	{
		if (!bClicked) {
			bClicked = true;
			if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
				SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
			}
			Fader.Instance.FadeAndLoad ((int)EScenes.SCENE_PIGGYBANK, false);
		}
	}

	public void RibbonClicked ()
	{
		if (!bClicked) {
			bClicked = true;
			if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
				SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
			}
			Fader.Instance.FadeAndLoad ((int)EScenes.SCENE_RIBBONSHOP, false);
		}
	}

	public void ToyBoxClicked ()
	{
		if (!bClicked) {
			bClicked = true;
			if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
				SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
			}
			Fader.Instance.FadeAndLoad ((int)EScenes.SCENE_TOYBOX, false);
		}
	}

	public void ComputerClicked ()
	{
		if (!bClicked) {
			bClicked = true;
			if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
				SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
			}
			Fader.Instance.FadeAndLoad ((int)EScenes.SCENE_COMPUTER, false);
		}
	}

	public void SettingsClicked ()
	{
		if (!bClicked) {
			bClicked = true;
			if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
				SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
			}
			SetScreen (EMenuScreen.CANVAS_SETTINGS, true);
		}
	}

	/// <summary>
	/// The switch state is set after HandleMusic, so its sprite shows the new setting.
	/// </summary>
	public void MusicToggle ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		GameManager.Instance.HandleMusic ();
		switchMusicRef.SetState (ESprite.SOUND_MUSIC);
	}

	/// <summary>
	/// The click sound checks the SFX setting before HandleSfx, so it follows the setting before
	/// the toggle.
	/// </summary>
	public void SfxToggle ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		GameManager.Instance.HandleSfx ();
		switchSfxRef.SetState (ESprite.SOUND_SFX);
	}

	public void ReviewClicked ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		// The store URL depends on the pro flag.
		if (ProChecker.controller.isPro) {
			Application.OpenURL (ShareGameController.controller.androidProGameURL);
		} else {
			Application.OpenURL (ShareGameController.controller.androidGameURL);
		}
	}

	/// <summary>
	/// Does not check or set bClicked.
	/// </summary>
	public void LanguagesClicked ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		SetScreen (EMenuScreen.CANVAS_LANGUAGES, true);
	}

	public void CreditsClicked ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		SetScreen (EMenuScreen.CANVAS_CREDITS, true);
	}

	public void MoreGamesClicked ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		Application.OpenURL ("https://play.google.com/store/apps/dev?id=DEVELOPER_ID");
	}

	public void ResetGameClicked ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		messageScreenRef.SetActive (true);
	}

	public void HelpClicked ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		SetScreen (EMenuScreen.CANVAS_HELP, true);
	}

	public void TutorialClicked ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		// Passes true to FadeAndLoad, where the other scene buttons pass false.
		Fader.Instance.FadeAndLoad ((int)EScenes.SCENE_TUTORIAL, true);
	}

	/// <summary>
	/// Hides the confirmation, resets through GameManager, restarts music and refreshes both
	/// switches so their sprites match the settings after the reset.
	/// </summary>
	public void ResetYesClicked ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		messageScreenRef.SetActive (false);
		GameManager.Instance.ResetAll ();
		GameManager.Instance.StartGameMusic ();
		switchMusicRef.SetState (ESprite.SOUND_MUSIC);
		switchSfxRef.SetState (ESprite.SOUND_SFX);
	}

	public void ResetNoClicked ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		messageScreenRef.SetActive (false);		
	}

	/// <summary>
	/// Clearing bClicked here is what lets the scene buttons and settings button work again.
	/// </summary>
	public void SettingsCloseClicked ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		bClicked = false;
		SetScreen (EMenuScreen.CANVAS_SETTINGS, false);
	}

	public void ShareClicked ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		// Sharing is skipped when no share controller exists, and the localized URL key follows
		// the pro flag.
		if(ShareGameController.controller != null){
			if (ProChecker.controller.isPro) {
				ShareGameController.controller.shareURL(I2.Loc.ScriptLocalization.Get ("sharemessage"), I2.Loc.ScriptLocalization.Get ("shareandroidurlPro"));
			}else {
				ShareGameController.controller.shareURL(I2.Loc.ScriptLocalization.Get ("sharemessage"), I2.Loc.ScriptLocalization.Get ("shareandroidurl"));

			}
		}
	}

	/// <summary>
	/// Going back to settings also hides the languages panel through SetScreen.
	/// </summary>
	public void LanguagesCloseClicked ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		SetScreen (EMenuScreen.CANVAS_SETTINGS, true);
	}

	public void HelpCloseClicked ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		SetScreen (EMenuScreen.CANVAS_SETTINGS, true);
	}

	public void CreditsCloseClicked ()
	{
		Debug.Log ("Credits Close clicked");
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_SFX.ToString ())) {
			SoundManager.Instance.PlaySfxSound (EGameSfx.SOUND_SFX_CLICK, 1f);
		}
		SetScreen (EMenuScreen.CANVAS_SETTINGS, true);
	}
	#endregion
}
