using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Fades the screen out, loads a scene by its build index and fades back in. It lives on across scenes.
/// </summary>
public class Fader : MonoBehaviour
{
	public static Fader Instance { get; private set; }

	[SerializeField] private Image fadeImage;
	[SerializeField] private GameObject loadingObj;
	[SerializeField] private float fadeTime = 0.5f;

	void Awake ()
	{
		Instance = this;
		DontDestroyOnLoad (gameObject);
	}

	void Start ()
	{
		if (fadeImage == null) {
			Debug.Log ("Fade Image is NULL");
		}
		if (loadingObj == null) {
			Debug.Log ("Loading Obj is NULL");
		}
	}

	/// <summary>
	/// _showLoading shows the loading screen while a mission or the tutorial loads.
	/// </summary>
	public void FadeAndLoad (int _scene, bool _showLoading)
	{
		StartCoroutine (FadeLoad (_scene, _showLoading));
	}

	private IEnumerator FadeLoad (int _scene, bool _showLoading)
	{
		for (float _time = 0f; _time < fadeTime; _time += Time.deltaTime) {
			SetAlpha (_time / fadeTime);
			yield return null;
		}
		SetAlpha (1f);
		loadingObj.SetActive (_showLoading);
		SceneManager.LoadScene (_scene);
		yield return null;
		loadingObj.SetActive (false);
		for (float _time = fadeTime; _time > 0f; _time -= Time.deltaTime) {
			SetAlpha (_time / fadeTime);
			yield return null;
		}
		SetAlpha (0f);
	}

	private void SetAlpha (float _alpha)
	{
		Color _color = fadeImage.color;
		_color.a = _alpha;
		fadeImage.color = _color;
	}
}
