// Stand-in for the F.O.X analytics SDK bridge: each tracking call goes to the native side, printed by the
// engine's AndroidJavaClass stand-in; nothing is sent.
using UnityEngine;

public static class FoxPlugin
{
	static void Native(string method, params object[] args)
	{
		new AndroidJavaClass("FoxPlugin").CallStatic(method, args);
	}

	public static void sendStartSession()
	{
		Native("sendStartSession");
	}

	public static void sendEndSession()
	{
		Native("sendEndSession");
	}

	public static void sendLtv(int ltvId)
	{
		Native("sendLtv", ltvId);
	}

	public static void addParameter(string name, string value)
	{
		Native("addParameter", name, value);
	}

	public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku, string itemName, double price, int quantity, string currency)
	{
		Native("sendEventPurchase", eventName, action, label, orderId, sku, itemName, price, quantity, currency);
	}
}
