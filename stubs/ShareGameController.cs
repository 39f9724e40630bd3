// Stand-in for the device's share sheet plug-in: it logs the text and link it is handed. The store
// addresses are the scene's values.
using UnityEngine;

public class ShareGameController : MonoBehaviour
{
	public static ShareGameController controller;

	public string androidGameURL;
	public string androidProGameURL;

	void Awake ()
	{
		controller = this;
	}

	public void shareURL (string _text, string _url)
	{
		Debug.Log ("Share: " + _text + " " + _url);
	}
}
