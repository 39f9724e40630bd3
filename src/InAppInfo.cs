using UnityEngine;

/// <summary>
/// The products asset.
/// </summary>
public class InAppInfo : ScriptableObject
{
	public InAppBase[] InAppList;
}
