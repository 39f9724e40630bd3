// Stand-in for the analytics service's controller: it logs each transaction it is sent.
using UnityEngine;

public class UnityAnalyticsController
{
	public static UnityAnalyticsController controller = new UnityAnalyticsController ();

	public void transactEvent (string _productId, float _amount, string _currency, string _receipt, string _signature)
	{
		Debug.Log ("Analytics: transaction " + _productId + " " + _amount + " " + _currency);
	}
}
