/// <summary>
/// One store product: its store id, what it gives and whether it can still be bought.
/// </summary>
[System.Serializable]
public class InAppBase
{
	public string purchaseId;
	public EInAppProductId productId;
	public ECurrencyType currencyType;
	public int productBuyCount;
	public float price;
	public bool isConsumable;
	public bool isAvailable;
}
