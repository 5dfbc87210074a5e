// Stand-in for the HSP SDK: HSPPayment; a purchase answers unpaid unless a test sets HSPStandIn.PaymentPays.
public class HSPPayment
{
	public interface HSPPurchaseCB { void OnPurchase(HSPResult result); }

	public static void Purchase(string productID, HSPPurchaseCB callback)
	{
		bool paid = HSPStandIn.PaymentPays;
		HSPStandIn.Print("purchase " + productID + (paid ? ": paid (set by a test)" : ": not paid"));
		HSPResult result = paid ? HSPResult.Success() : HSPResult.Fail(HSPResult.Code.HSP_ERROR_UNKNOWN, "not paid: the stand-in takes no payment");
		if (callback != null) HSPStandIn.Later(() => callback.OnPurchase(result));
	}
}
