using UnityEngine;

/// <summary>
/// Typed access to the engine's PlayerPrefs. Every value is kept as a string, so GetString of a saved
/// number or bool gives its digits.
/// </summary>
public class PlayerPrefsPlus
{
	public static readonly PlayerPrefsPlus Instance = new PlayerPrefsPlus ();

	public bool GetBool (string _key)
	{
		return GetInt (_key) != 0;
	}

	public void SetBool (string _key, bool _value)
	{
		SetInt (_key, _value ? 1 : 0);
	}

	public int GetInt (string _key)
	{
		int _val;
		int.TryParse (GetString (_key), out _val);
		return _val;
	}

	public void SetInt (string _key, int _value)
	{
		PlayerPrefs.SetString (_key, _value.ToString ());
	}

	public string GetString (string _key)
	{
		return PlayerPrefs.GetString (_key);
	}
}
