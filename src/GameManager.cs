using UnityEngine;

/// <summary>
/// The game's start object, kept across scene loads with its level, inventory and sound parts.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager Instance { get; private set; }

	public LevelManager LevelManagerRef;
	public InventoryManager InventoryManagerRef;
	[HideInInspector] public bool isInAppInitialized;
	// The menu point the arrow was put on last time; -1 before the first pick.
	[HideInInspector] public int prevSpawnSelector = -1;

	void Awake ()
	{
		Instance = this;
		DontDestroyOnLoad (gameObject);
		// This runs before InAppManager's Awake, which marks the first launch done.
		if (!PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_FIRST_LAUNCH_DONE.ToString ())) {
			ResetAll ();
		}
	}

	void Start ()
	{
		if (LevelManagerRef == null) {
			Debug.Log ("LevelManager is NULL");
		}
		if (InventoryManagerRef == null) {
			Debug.Log ("InventoryManager is NULL");
		}
	}

	public void StartGameMusic ()
	{
		if (PlayerPrefsPlus.Instance.GetBool (EKeys.KEY_MUSIC.ToString ())) {
			SoundManager.Instance.PlayMusic ();
		} else {
			SoundManager.Instance.StopMusic ();
		}
	}

	public void HandleMusic ()
	{
		Toggle (EKeys.KEY_MUSIC);
		StartGameMusic ();
	}

	public void HandleSfx ()
	{
		Toggle (EKeys.KEY_SFX);
	}

	private void Toggle (EKeys _key)
	{
		PlayerPrefsPlus.Instance.SetBool (_key.ToString (), !PlayerPrefsPlus.Instance.GetBool (_key.ToString ()));
	}

	/// <summary>
	/// Puts back a new game's values.
	/// </summary>
	public void ResetAll ()
	{
		PlayerPrefsPlus.Instance.SetInt (EKeys.KEY_TOTAL_GOLDCOIN.ToString (), 0);
		PlayerPrefsPlus.Instance.SetInt (EKeys.KEY_TOTAL_CANDY.ToString (), 0);
		PlayerPrefsPlus.Instance.SetInt (EKeys.KEY_PLAYER_LEVEL.ToString (), 1);
		PlayerPrefsPlus.Instance.SetInt (EKeys.KEY_CURRENT_DREAM.ToString (), 1);
		PlayerPrefsPlus.Instance.SetBool (EKeys.KEY_MUSIC.ToString (), true);
		PlayerPrefsPlus.Instance.SetBool (EKeys.KEY_SFX.ToString (), true);
		PlayerPrefsPlus.Instance.SetBool (EKeys.KEY_SHOW_ADS.ToString (), true);
		LevelManagerRef.ResetAll ();
	}
}
