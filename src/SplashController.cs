using System.Collections;
using UnityEngine;

/// <summary>
/// The first scene's splash: the tap prompt shows after its own wait, or sooner when the store
/// answers; a tap loads the menu.
/// </summary>
public class SplashController : MonoBehaviour
{
	[SerializeField] private GameObject tapObj;
	[SerializeField] private InAppManager inAppManagerRef;
	[SerializeField] private float waitTime = 10f;
	[HideInInspector] public IEnumerator coroutine;

	void Awake ()
	{
		// The scene's InAppManager becomes InAppManager.Instance in its Start; the store answers after that.
		inAppManagerRef.SplashControllerRef = this;
	}

	void Start ()
	{
		if (tapObj == null) {
			Debug.Log ("Tap Obj is NULL");
		}
		coroutine = ActiveTapObj (true, waitTime);
		StartCoroutine (coroutine);
	}

	public IEnumerator ActiveTapObj (bool _show, float _delay)
	{
		yield return new WaitForSeconds (_delay);
		tapObj.SetActive (_show);
	}

	public void TapClicked ()
	{
		Fader.Instance.FadeAndLoad ((int)EScenes.SCENE_MENU, false);
	}
}
