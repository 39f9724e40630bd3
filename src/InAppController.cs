using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The piggy-bank shop. It hands itself to InAppManager.Instance, which is how purchase answers reach it.
/// totalCostInfo is ordered as the products asset.
/// </summary>
public class InAppController : MonoBehaviour
{
	public Text[] totalCostInfo;
	[SerializeField] private GameObject spinnerObj;
	[SerializeField] private GameObject messageObj;
	[SerializeField] private Text messageText;
	[SerializeField] private Text totalGoldCoins;
	[SerializeField] private Text totalCandy;

	void Awake ()
	{
		InAppManager.Instance.InAppControllerRef = this;
	}

	void Start ()
	{
		if (totalCostInfo.Length <= 0) {
			Debug.Log ("Cost Info is NULL");
		}
		if (spinnerObj == null) {
			Debug.Log ("Spinner is NULL");
		}
		if (messageObj == null) {
			Debug.Log ("Message is NULL");
		}
		if (messageText == null) {
			Debug.Log ("Text is NULL");
		}
		if (totalGoldCoins == null || totalCandy == null) {
			Debug.Log ("Text is NULL");
		} else {
			UpdateGoods ();
		}
	}

	public void SetSpinner (bool _show)
	{
		spinnerObj.SetActive (_show);
	}

	public void SetMessage (bool _show, string _text)
	{
		messageObj.SetActive (_show);
		messageText.text = _text;
	}

	/// <summary>
	/// Shows the coin and candy totals.
	/// </summary>
	public void UpdateGoods ()
	{
		totalGoldCoins.text = PlayerPrefsPlus.Instance.GetString (EKeys.KEY_TOTAL_GOLDCOIN.ToString ());
		totalCandy.text = PlayerPrefsPlus.Instance.GetString (EKeys.KEY_TOTAL_CANDY.ToString ());
	}
}
