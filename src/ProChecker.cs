using UnityEngine;

/// <summary>
/// Tells the pro build from the free one: isPro is set only in the pro build's scene.
/// </summary>
public class ProChecker : MonoBehaviour
{
	public static ProChecker controller;

	public bool isPro;

	void Awake ()
	{
		controller = this;
	}
}
