/*
 * Reports whether the device has any network route, carrier or local area.
 */
using UnityEngine;

public class InternetReachability
{
	public static readonly InternetReachability Instance = new InternetReachability ();

	public bool isInternetAvailable ()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
