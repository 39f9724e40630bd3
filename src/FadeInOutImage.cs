using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// While fadeState is FADE_START the image's alpha goes up and down; FADE_STOP holds it.
/// </summary>
public class FadeInOutImage : MonoBehaviour
{
	[HideInInspector] public EFade fadeState = EFade.FADE_STOP;
	[SerializeField] private float speed = 1f;
	private Image imageRef;

	void Start ()
	{
		imageRef = GetComponent<Image> ();
		if (imageRef == null) {
			Debug.Log ("Image is NULL");
		}
	}

	void Update ()
	{
		if (fadeState == EFade.FADE_START) {
			Color _color = imageRef.color;
			_color.a = Mathf.PingPong (Time.time * speed, 1f);
			imageRef.color = _color;
		}
	}
}
