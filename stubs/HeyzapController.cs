// Stand-in for the ad service's controller: it logs each interstitial it is asked to show.
using UnityEngine;

public class HeyzapController
{
	public static HeyzapController controller = new HeyzapController ();

	public void displayInterstitalAd ()
	{
		Debug.Log ("Ad: interstitial");
	}
}
