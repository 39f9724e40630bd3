using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A settings switch: shows the on or off sprite from the music or sfx setting.
/// </summary>
public class SwitchImage : MonoBehaviour
{
	[SerializeField] private Sprite spriteOn;
	[SerializeField] private Sprite spriteOff;
	private Image imageRef;

	void Start ()
	{
		imageRef = GetComponent<Image> ();
		if (imageRef == null) {
			Debug.Log ("Image is NULL");
		}
	}

	public void SetState (ESprite _type)
	{
		EKeys _key = _type == ESprite.SOUND_MUSIC ? EKeys.KEY_MUSIC : EKeys.KEY_SFX;
		imageRef.sprite = PlayerPrefsPlus.Instance.GetBool (_key.ToString ()) ? spriteOn : spriteOff;
	}
}
