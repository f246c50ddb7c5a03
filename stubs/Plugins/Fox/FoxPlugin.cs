// Stand-in for the F.O.X analytics SDK bridge: every tracking call does nothing.
public static class FoxPlugin
{
	public static void sendStartSession()
	{
	}

	public static void sendEndSession()
	{
	}

	public static void sendLtv(int ltvId)
	{
	}

	public static void addParameter(string name, string value)
	{
	}

	public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku, string itemName, double price, int quantity, string currency)
	{
	}
}
