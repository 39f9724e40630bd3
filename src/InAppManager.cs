/*
 * Runs in-app purchasing as a singleton that outlives scene loads. The first instance to reach
 * Start subscribes its handlers to the GoogleIABAgent events and registers every product id from
 * InAppAsset, split into consumable and non-consumable. PurchaseProduct checks the purchase can go
 * ahead, stores the chosen list index in productBoughtId and starts the purchase. The completion
 * callback later reads that same index to credit a currency balance through PurchaseComplete, or
 * to mark a one-time product as owned. The item-data callbacks set GameManager's
 * isInAppInitialized and restart the splash coroutine, and Start fills the price labels once that
 * flag is true.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class InAppManager : MonoBehaviour
{
	/// <summary>
	/// Backing field for Instance. Only Start sets it, so it is still null while the first instance
	/// runs Awake.
	/// </summary>
	private static InAppManager _instance;

	//--------------------
	// Components Use: 
	//--------------------
	[SerializeField]
	private InAppInfo InAppAsset;

	/// <summary>
	/// Set by the billing-supported callback. Most data and purchase handlers do nothing while it
	/// is false, so events that arrive before support is reported are ignored.
	/// </summary>
	private bool isInAppSupported;

	[HideInInspector]
	public SplashController SplashControllerRef; 

	[HideInInspector]
	public InAppController InAppControllerRef;

	/// <summary>
	/// Index into InAppAsset.InAppList of the product last sent to Purchase. Only one pending
	/// purchase is tracked at a time. With the default 0, a completion that arrives without a prior
	/// PurchaseProduct call is checked against the first entry.
	/// </summary>
	private int productBoughtId = 0;

	/// <summary>
	/// Passed to the GoogleIAB Initialize call together with the product id arrays; Awake only logs
	/// when it is empty.
	/// </summary>
	[SerializeField]
	private string GooglePublicKey = string.Empty;
	
	void Awake()
	{
		// The flag is written before ResetAll, so the reset happens on the first recorded launch
		// only. Because Awake runs before Start, it also happens before any owned-item report can
		// mark products unavailable.
		if(!PlayerPrefsPlus.Instance.GetBool(EKeys.KEY_FIRST_LAUNCH_DONE.ToString()))
		{
			PlayerPrefsPlus.Instance.SetBool(EKeys.KEY_FIRST_LAUNCH_DONE.ToString(),true);
			ResetAll();
		}	

		// These checks only log; execution carries on even when a reference is missing.
		if(string.IsNullOrEmpty(GooglePublicKey))
		{
			Debug.Log("Key is NULL");
		}

		if(InAppAsset==null)
		{
			Debug.Log("InApp Asset is NULL");
		}

		// Both controllers are hidden in the Inspector, so only code can assign them. These lines
		// report whether that happened before Awake.
		if(SplashControllerRef==null)
		{
			Debug.Log("Splash Controller is NULL");
		}

		if(InAppControllerRef==null)
		{
			Debug.Log("InApp Controller is NULL");
		}	
	}

	void Start () 
	{
		// The first instance claims Instance and does the one-time setup. Initialize subscribes
		// the handlers before SetupGooglePurchaseIds starts billing, so callbacks raised during
		// initialization have listeners.
		if (Instance == null) 
		{
			DontDestroyOnLoad(this.gameObject);
            Instance = this;
            GoogleIAB.Instance();
		    Initialize();
			SetupGooglePurchaseIds();
        }
		
		else if(Instance != this)
		{				
           	// A duplicate from a reloaded scene removes itself. Its OnDestroy still calls Cleanup,
           	// which only removes delegates, so the surviving instance's subscriptions stay in
           	// place.
           	Destroy(this.gameObject);
        }	

		// Runs for every instance, including one being destroyed, but calls through Instance so
		// the surviving manager fills its own labels. Prices depend on item data, hence the
		// initialized check.
		if(GameManager.Instance.isInAppInitialized==true)
		{
			Instance.SetProductCost();
		}
	}

	/// <summary>
	/// Subscribes fourteen GoogleIABAgent events; Cleanup removes the same fourteen.
	/// </summary>
	private void Initialize()
	{
		GoogleIABAgent.OnBillingSupported += OnIABSupported;
		GoogleIABAgent.OnSubscriptionSupported += OnIABSubscriptionSupported;	
		GoogleIABAgent.OnItemDataReady += OnIABItemDataReady;
		GoogleIABAgent.OnItemDataFailed += OnIABItemDataFailed;
		GoogleIABAgent.OnOwnedItemReported += OnIABOwnedItemReported;
		GoogleIABAgent.OnPurchaseCompleted += OnIABPurchaseCompleted;
		GoogleIABAgent.OnPurchaseFailed += OnIABPurchaseFailed;
		GoogleIABAgent.OnPurchaseCancelled += OnIABPurchaseCancelled;
		GoogleIABAgent.OnItemAlreadyOwned += OnIABItemAlreadyOwned;
		GoogleIABAgent.OnPurchaseCancelledByGoogle += OnIABPurchaseCancelledByGoogle;
		GoogleIABAgent.OnItemConsumed += OnIABItemConsumed;
		GoogleIABAgent.OnItemFailedToConsume += OnIABItemFailedToConsume;
		GoogleIABAgent.OnReceiptPosted += OnIABReceiptPosted;
		GoogleIABAgent.OnFailedToPostReceipt += OnIABFailedToPostReceipt;
	}

	/// <summary>
	/// The setter is private, so only this class can claim the singleton.
	/// </summary>
	public static InAppManager Instance
    {
        get
        {
            return _instance;
        }   
        private set
        {
            _instance = value;
        }
    }

	/// <summary>
	/// Registers every purchaseId in list order with AppleIAP, without the consumable split used
	/// for Google.
	/// </summary>
	private void SetupApplePurchaseIds()
	{
		List<string> productIdsList = new List<string>();

		for(int i=0;i<InAppAsset.InAppList.Length;i++)
		{
			productIdsList.Add(InAppAsset.InAppList[i].purchaseId);
		}	

		AppleIAP.Instance().Initialize(productIdsList.ToArray(), false, false, null);
	}

	/// <summary>
	/// Setups the google purchase identifiers.
	/// </summary>
	private void SetupGooglePurchaseIds()
	{
		List<string> productIdConsumableList = new List<string>();
		List<string> productIdNonConsumableList = new List<string>();

		// Each entry goes into exactly one of the two arrays, chosen by its isConsumable flag.
		for(int i=0;i<InAppAsset.InAppList.Length;i++)
		{
			if(InAppAsset.InAppList[i].isConsumable==true)
			{
				productIdConsumableList.Add(InAppAsset.InAppList[i].purchaseId);
			}
			else
			{
				productIdNonConsumableList.Add(InAppAsset.InAppList[i].purchaseId);
			}
		}	

		GoogleIAB.Instance().Initialize(GooglePublicKey, productIdConsumableList.ToArray(), productIdNonConsumableList.ToArray(), null, null);
	}

	private void SetProductCost()
	{
		// Label i must correspond to list entry i, and totalCostInfo needs at least
		// InAppList.Length entries. Entries with no item info keep their current text. For
		// example, currency "USD" and price "0.99" give "USD 0.99".
		for(int i=0;i<InAppAsset.InAppList.Length;i++)
		{
			GoogleIABItem productInfo = GoogleIAB.Instance().GetItemInfo(InAppAsset.InAppList[i].purchaseId);

			if(productInfo!=null)
			{
				InAppControllerRef.totalCostInfo[i].text = productInfo.currency + " " + productInfo.price;
			}
		}
	}

	/// <summary>
	/// Purchases the product.
	/// </summary>
	public void PurchaseProduct(int _buttonId)
	{
		// Three guards run in order: connectivity, billing initialized, product still available.
		// Each failure shows a localized message instead of buying. _buttonId indexes InAppList
		// directly, so buttons must follow the list order.
		if(InternetReachability.Instance.isInternetAvailable())
		{
			if(GameManager.Instance.isInAppInitialized)
			{				
				if(InAppAsset.InAppList[_buttonId].isAvailable==true)
				{
					// Stored before Purchase because the result arrives later through a completion
					// callback, which reads this index.
					productBoughtId = _buttonId;

					GoogleIAB.Instance().Purchase(InAppAsset.InAppList[productBoughtId].purchaseId);

					// The spinner stays on until one of the purchase callbacks turns it off.
					InAppControllerRef.SetSpinner(true);
				}
				else
				{
					// isAvailable is false once an owned-item report or a completed
					// CURRENCY_TYPE_OTHER purchase has marked the product.
					InAppControllerRef.SetMessage(true, I2.Loc.ScriptLocalization.Get("alreadyowned"));
				}
			}
			else
			{
				InAppControllerRef.SetMessage(true, I2.Loc.ScriptLocalization.Get("iapnotavailable"));
			}
		}
		else
		{
			InAppControllerRef.SetMessage(true, I2.Loc.ScriptLocalization.Get("internetfailed"));
		}
	}

	public void RestorePurchase()
	{
	}
	
	private void PurchaseComplete(EKeys _key)
	{		
		if(PlayerPrefsPlus.Instance.GetBool(EKeys.KEY_SFX.ToString()))
		{
			SoundManager.Instance.PlaySfxSound(EGameSfx.SOUND_SFX_INAPPBUY,1f);
		}

		// The saved balance plus productBuyCount becomes the new balance; for example, 120 plus
		// 500 gives 620. The analytics event uses the entry's price with a fixed "USD" and is sent
		// before the balance is saved.
		int totalBalance = PlayerPrefsPlus.Instance.GetInt(_key.ToString());
		
		int newBalance = totalBalance + InAppAsset.InAppList[productBoughtId].productBuyCount;

		InAppBase obj = InAppAsset.InAppList[productBoughtId];
		UnityAnalyticsController.controller.transactEvent("Purchased "+obj.purchaseId,obj.price,"USD", null, null);
		
		PlayerPrefsPlus.Instance.SetInt(_key.ToString(),newBalance);
		
		// Refreshes the goods display after the new balance has been saved.
		InAppControllerRef.UpdateGoods();
	}

	public void ResetAll()
	{
		// Marks every product purchasable again; owned-item reports set the owned ones back to
		// false.
		for(int i=0;i<InAppAsset.InAppList.Length;i++)
		{
			InAppAsset.InAppList[i].isAvailable = true;
		}
	}

	#region ApplePurchases
	private void OnIAPSupported(bool supported)
	{
		isInAppSupported = supported;
	}

	private void OnIAPItemDataReady()
	{
		if(isInAppSupported==true)
		{
			// Replaces the running splash coroutine with ActiveTapObj using a second argument of
			// 0, unlike the 5 used on the failure path.
			StopCoroutine(SplashControllerRef.coroutine);

			GameManager.Instance.isInAppInitialized = true;

			SplashControllerRef.coroutine = SplashControllerRef.ActiveTapObj(true,0);
			StartCoroutine(SplashControllerRef.coroutine); 
		}
	}

	// item data failed to load.
	private void OnIAPItemDataFailed(string err)
	{
		if(isInAppSupported==true)
		{
			// Acts only if item data has not already loaded, so a failure after a success does not
			// restart the splash.
			if(GameManager.Instance.isInAppInitialized==false)
			{
				GameManager.Instance.isInAppInitialized = false;

				SplashControllerRef.coroutine = SplashControllerRef.ActiveTapObj(true,5);
				StartCoroutine(SplashControllerRef.coroutine);
			}
		}
	}

	// owned item reported by apple.
	private void OnIAPOwnedItemReported(AppleIAPReceipt receipt)
	{			
		if(isInAppSupported==true)
		{
			// Every entry whose purchaseId matches the receipt is marked owned and gets its
			// permanent effect: ads turned off, or all guns unlocked. If nothing matches, only the
			// sound plays.
			for(int i=0;i<InAppAsset.InAppList.Length;i++)
			{
				if(receipt.productId.Equals(InAppAsset.InAppList[i].purchaseId))
				{					
					InAppAsset.InAppList[i].isAvailable = false;
					
					if(InAppAsset.InAppList[i].productId==EInAppProductId.INAPP_NOADS)
					{
						PlayerPrefsPlus.Instance.SetBool(EKeys.KEY_SHOW_ADS.ToString(),false);
					}
					
					else if(InAppAsset.InAppList[i].productId==EInAppProductId.INAPP_UNLOCKALLGUNS)
					{
						GameManager.Instance.InventoryManagerRef.UnlockAllGuns();
					}
				}
			}

			if(PlayerPrefsPlus.Instance.GetBool(EKeys.KEY_SFX.ToString()))
			{
				SoundManager.Instance.PlaySfxSound(EGameSfx.SOUND_SFX_INAPPBUY,1f);
			}
		}
	}

	// purchase complete
	private void OnIAPPurchaseCompleted(AppleIAPReceipt receipt)
	{
		if(isInAppSupported==true)
		{
			// A receipt for a different product than the remembered one credits nothing, but the
			// spinner is still turned off below.
			if(receipt.productId.Equals(InAppAsset.InAppList[productBoughtId].purchaseId))
			{		
				// The currency type picks the balance key: gold coin and candy add to a balance,
				// while OTHER is a one-time unlock.
				if(InAppAsset.InAppList[productBoughtId].currencyType==ECurrencyType.CURRENCY_TYPE_GOLDCOIN)
				{
					PurchaseComplete(EKeys.KEY_TOTAL_GOLDCOIN);
				}
				
				else if(InAppAsset.InAppList[productBoughtId].currencyType==ECurrencyType.CURRENCY_TYPE_CANDY)
				{
					PurchaseComplete(EKeys.KEY_TOTAL_CANDY);
				}
				
				else if(InAppAsset.InAppList[productBoughtId].currencyType==ECurrencyType.CURRENCY_TYPE_OTHER)
				{
					InAppAsset.InAppList[productBoughtId].isAvailable = false;
					
					if(InAppAsset.InAppList[productBoughtId].productId==EInAppProductId.INAPP_NOADS)
					{
						PlayerPrefsPlus.Instance.SetBool(EKeys.KEY_SHOW_ADS.ToString(),false);
					}

					else if(InAppAsset.InAppList[productBoughtId].productId==EInAppProductId.INAPP_UNLOCKALLGUNS)
					{
						GameManager.Instance.InventoryManagerRef.UnlockAllGuns();
					}
				}
			}	

			InAppControllerRef.SetSpinner(false);
		}
	}

	// purchase failed
	private void OnIAPPurchaseFailed(string productId, string err)
	{
		if(isInAppSupported==true)
		{
			// Each failure-type handler hides the spinner and then shows its own localized
			// message.
			InAppControllerRef.SetSpinner(false);

			InAppControllerRef.SetMessage(true, I2.Loc.ScriptLocalization.Get("iapfailed"));
		}
	}

	// purchase cancelled.
	private void OnIAPPurchaseCancelled(string productId)
	{
		if(isInAppSupported==true)
		{
			InAppControllerRef.SetSpinner(false);

			InAppControllerRef.SetMessage(true, I2.Loc.ScriptLocalization.Get("iapcancelled"));
		}
	}
	
	// if a product being purchased is already present in users items
	private void OnIAPItemAlreadyOwned(string productId)
	{
		if(isInAppSupported==true)
		{	
			InAppControllerRef.SetSpinner(false);
		}
	}	

	// item is purchased by the user. Here original apple message is sent as response.
	private void OnIAPReceiptPosted(string productId, string response)
	{
		if(isInAppSupported==true)
		{
			InAppControllerRef.SetSpinner(false);
		}
	}

	private void OnIAPReceiptFailedToPost(string productId, string response)
	{
		if(isInAppSupported==true)
		{
			InAppControllerRef.SetSpinner(false);
		}	
	}

	// completed transactions restored
	private void OnIAPCompletedTransactionsRestored()
	{
		// The restore handlers do not check isInAppSupported.
		InAppControllerRef.SetSpinner(false);

		InAppControllerRef.SetMessage(true, I2.Loc.ScriptLocalization.Get("restorecompleted"));
	}

	// completed transactions restore failed
	private void OnIAPCompletedTransactionsFailedToRestore(string err)
	{
		InAppControllerRef.SetSpinner(false);

		InAppControllerRef.SetMessage(true, I2.Loc.ScriptLocalization.Get("restorefailed"));
	}
	#endregion	

	#region GooglePurchases

	private void OnIABSupported(bool supported, string response)
	{	
		// The response text is ignored; only the flag is kept.
		isInAppSupported = supported;
	}
	
	// can we subscribe?
	private void OnIABSubscriptionSupported(bool supported, string response)
	{
	}

	// item data is available.
	private void OnIABItemDataReady()
	{
		if(isInAppSupported==true)
		{
			// Does the same as the Apple item-data handler: it stops the splash coroutine, sets
			// the initialized flag and starts ActiveTapObj with 0.
			StopCoroutine(SplashControllerRef.coroutine);
			
			GameManager.Instance.isInAppInitialized = true;
			
			SplashControllerRef.coroutine = SplashControllerRef.ActiveTapObj(true,0);
			StartCoroutine(SplashControllerRef.coroutine); 
		}
	}

	// item data failed to load.
	private void OnIABItemDataFailed(string err)
	{
		if(isInAppSupported==true)
		{
			if(GameManager.Instance.isInAppInitialized==false)
			{
				// The splash restart uses the second argument 5 and happens only while item data
				// has never loaded.
				GameManager.Instance.isInAppInitialized = false;
			
				SplashControllerRef.coroutine = SplashControllerRef.ActiveTapObj(true,5);
				StartCoroutine(SplashControllerRef.coroutine);
			}
		}
	}

	// owned item reported by google.
	private void OnIABOwnedItemReported(string sku)
	{	
		if(isInAppSupported==true)
		{
			// Same matching and unlock rules as the Apple handler, but no sound plays here.
			for(int i=0;i<InAppAsset.InAppList.Length;i++)
			{
				if(sku.Equals(InAppAsset.InAppList[i].purchaseId))
				{					
					InAppAsset.InAppList[i].isAvailable = false;
					
					if(InAppAsset.InAppList[i].productId==EInAppProductId.INAPP_NOADS)
					{
						PlayerPrefsPlus.Instance.SetBool(EKeys.KEY_SHOW_ADS.ToString(),false);
					}
					
					else if(InAppAsset.InAppList[i].productId==EInAppProductId.INAPP_UNLOCKALLGUNS)
					{
						GameManager.Instance.InventoryManagerRef.UnlockAllGuns();
					}
				}
			}
		}
	}	
	
	/// <summary>
	/// Unlike the Apple version, this handler plays the purchase sound itself. It also turns the
	/// spinner off whenever billing is supported, whether or not the sku matches productBoughtId.
	/// </summary>
	private void OnIABPurchaseCompleted(GoogleIABReceipt receipt)
	{				
		if(isInAppSupported==true)
		{
			if(receipt.sku.Equals(InAppAsset.InAppList[productBoughtId].purchaseId))
			{		
				if(InAppAsset.InAppList[productBoughtId].currencyType==ECurrencyType.CURRENCY_TYPE_GOLDCOIN)
				{
					PurchaseComplete(EKeys.KEY_TOTAL_GOLDCOIN);
				}
				
				else if(InAppAsset.InAppList[productBoughtId].currencyType==ECurrencyType.CURRENCY_TYPE_CANDY)
				{
					PurchaseComplete(EKeys.KEY_TOTAL_CANDY);
				}
				
				else if(InAppAsset.InAppList[productBoughtId].currencyType==ECurrencyType.CURRENCY_TYPE_OTHER)
				{
					InAppAsset.InAppList[productBoughtId].isAvailable = false;
					
					if(InAppAsset.InAppList[productBoughtId].productId==EInAppProductId.INAPP_NOADS)
					{
						PlayerPrefsPlus.Instance.SetBool(EKeys.KEY_SHOW_ADS.ToString(),false);
					}

					else if(InAppAsset.InAppList[productBoughtId].productId==EInAppProductId.INAPP_UNLOCKALLGUNS)
					{
						GameManager.Instance.InventoryManagerRef.UnlockAllGuns();
					}
				}
			}	

			if(PlayerPrefsPlus.Instance.GetBool(EKeys.KEY_SFX.ToString()))
			{
				SoundManager.Instance.PlaySfxSound(EGameSfx.SOUND_SFX_INAPPBUY,1f);
			}

			InAppControllerRef.SetSpinner(false);
		}
	}

	// purchase failed
	private void OnIABPurchaseFailed(string sku, string err)
	{
		// The Google failure, cancel, owned and consume handlers only hide the spinner. They show
		// no message and do not check isInAppSupported.
		InAppControllerRef.SetSpinner(false);
	}

	// purchase cancelled.
	private void OnIABPurchaseCancelled(string sku)
	{
		InAppControllerRef.SetSpinner(false);
	}
	
	// if a product being purchased is already present in users items
	private void OnIABItemAlreadyOwned(string sku)
	{
		InAppControllerRef.SetSpinner(false);
	}	

	// The purchase was cancelled by Google.
	private void OnIABPurchaseCancelledByGoogle(string sku)
	{
		InAppControllerRef.SetSpinner(false);
	}

	// Item was consumed.
	private void OnIABItemConsumed(string sku)
	{
		InAppControllerRef.SetSpinner(false);
	}

	// Item was not consumed.
	private void OnIABItemFailedToConsume(string sku)
	{
		InAppControllerRef.SetSpinner(false);
	}

	// item is purchased by the user. Here original google message is sent as response.
	private void OnIABReceiptPosted(string response)
	{		
	}

	private void OnIABFailedToPostReceipt(string err)
	{
	}
	#endregion	

	private void Cleanup()
	{
		// Mirrors Initialize; removing a delegate that was never added has no effect, which lets
		// duplicates call this too.
		GoogleIABAgent.OnBillingSupported -= OnIABSupported;
		GoogleIABAgent.OnSubscriptionSupported -= OnIABSubscriptionSupported;
		GoogleIABAgent.OnItemDataReady -= OnIABItemDataReady;
		GoogleIABAgent.OnItemDataFailed -= OnIABItemDataFailed;
		GoogleIABAgent.OnOwnedItemReported -= OnIABOwnedItemReported;
		GoogleIABAgent.OnPurchaseCompleted -= OnIABPurchaseCompleted;
		GoogleIABAgent.OnPurchaseFailed -= OnIABPurchaseFailed;
		GoogleIABAgent.OnPurchaseCancelled -= OnIABPurchaseCancelled;
		GoogleIABAgent.OnItemAlreadyOwned -= OnIABItemAlreadyOwned;
		GoogleIABAgent.OnPurchaseCancelledByGoogle -= OnIABPurchaseCancelledByGoogle;
		GoogleIABAgent.OnItemConsumed -= OnIABItemConsumed;
		GoogleIABAgent.OnItemFailedToConsume -= OnIABItemFailedToConsume;
		GoogleIABAgent.OnReceiptPosted -= OnIABReceiptPosted;	
		GoogleIABAgent.OnFailedToPostReceipt -= OnIABFailedToPostReceipt;	
	}

	void OnDestroy () {
		// Runs for every instance, so the singleton's handlers are detached when it is destroyed.
		Cleanup();
	}
}
