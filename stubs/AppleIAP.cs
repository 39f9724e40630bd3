// Stand-in for the App Store purchase plug-in (AppleIAP, AppleIAPReceipt): compile only, since the game
// sets up the Google store alone.
public class AppleIAPReceipt
{
	public string productId;
}

public class AppleIAP
{
	public static AppleIAP Instance ()
	{
		return new AppleIAP ();
	}

	public void Initialize (string[] _productIds, bool _a, bool _b, object _c)
	{
	}
}
