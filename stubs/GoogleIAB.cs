// Stand-in for the Google Play billing plug-in (GoogleIAB, GoogleIABAgent, GoogleIABItem, GoogleIABReceipt).
// Not the store: it answers on a later frame from the product listing below, reports nothing owned,
// and answers every purchase unpaid (failed). Only test code raises OnPurchaseCompleted itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GoogleIABItem
{
	public string currency;
	public string price;
}

public class GoogleIABReceipt
{
	public string sku;
}

public class GoogleIAB
{
	// The store's listing: sku, currency, price.
	static readonly string[][] listing = {
		new[] { "goldcoin_pack", "USD", "0.99" },
		new[] { "candy_pack", "USD", "1.99" },
		new[] { "no_ads", "USD", "2.99" },
		new[] { "unlock_all_guns", "USD", "4.99" },
	};

	static GoogleIAB instance;
	GoogleIABAgent agent;
	readonly Dictionary<string, GoogleIABItem> items = new Dictionary<string, GoogleIABItem> ();

	public static GoogleIAB Instance ()
	{
		if (instance == null || instance.agent == null) {
			instance = new GoogleIAB { agent = new GameObject ("GoogleIABAgent").AddComponent<GoogleIABAgent> () };
			UnityEngine.Object.DontDestroyOnLoad (instance.agent.gameObject);
		}
		return instance;
	}

	public void Initialize (string _publicKey, string[] _consumableIds, string[] _nonConsumableIds, string[] _subscriptionIds, object _extra)
	{
		agent.StartCoroutine (GoogleIABAgent.Answer (() => {
			GoogleIABAgent.OnBillingSupported?.Invoke (true, "billing supported");
			HashSet<string> _registered = new HashSet<string> (_consumableIds.Concat (_nonConsumableIds));
			foreach (string[] _product in listing.Where (_p => _registered.Contains (_p [0]))) {
				items [_product [0]] = new GoogleIABItem { currency = _product [1], price = _product [2] };
			}
			GoogleIABAgent.OnItemDataReady?.Invoke ();
		}));
	}

	public GoogleIABItem GetItemInfo (string _sku)
	{
		return items.GetValueOrDefault (_sku);
	}

	public void Purchase (string _sku)
	{
		Debug.Log ("Store: purchase " + _sku);
		agent.StartCoroutine (GoogleIABAgent.Answer (() => {
			Debug.Log ("Store: " + _sku + " not paid");
			GoogleIABAgent.OnPurchaseFailed?.Invoke (_sku, "not paid");
		}));
	}
}

public class GoogleIABAgent : MonoBehaviour
{
	public static Action<bool, string> OnBillingSupported, OnSubscriptionSupported;
	public static Action OnItemDataReady;
	public static Action<string> OnItemDataFailed, OnOwnedItemReported, OnPurchaseCancelled, OnItemAlreadyOwned,
		OnPurchaseCancelledByGoogle, OnItemConsumed, OnItemFailedToConsume, OnReceiptPosted, OnFailedToPostReceipt;
	public static Action<GoogleIABReceipt> OnPurchaseCompleted;
	public static Action<string, string> OnPurchaseFailed;

	internal static IEnumerator Answer (Action _answer)
	{
		yield return null;
		_answer ();
	}
}
