// Stand-in for the Metaps offer-wall SDK's Android bridge: its calls go to the native side (printed by
// the engine's AndroidJavaClass stand-in); it remembers that it was initialized, shows no offer wall and
// never raises its point events.
using UnityEngine;

public class MetapsPluginAndroid : MonoBehaviour
{
	public class Offer
	{
	}

	public delegate void RetrievePointsHandler(int points, Offer offer);
	public delegate void FinalizeOfferOnErrorHandler(Offer offer);

	public static event RetrievePointsHandler retrievePoints;
	public static event FinalizeOfferOnErrorHandler finalizeOfferOnError;

	static bool initialized;

	public static int SdkModeProduction()
	{
		return 0;
	}

	public static void Initialize(string applicationId, bool useInstallReport, int sdkMode)
	{
		new AndroidJavaClass("MetapsPluginAndroid").CallStatic("initialize", applicationId, useInstallReport, sdkMode);
		initialized = true;
	}

	public static bool IsInitializationFinished()
	{
		return initialized;
	}

	public static void RunInstallReport()
	{
		new AndroidJavaClass("MetapsPluginAndroid").CallStatic("runInstallReport");
	}

	public static void LaunchOfferWall(string userId, string token)
	{
		new AndroidJavaClass("MetapsPluginAndroid").CallStatic("launchOfferWall", userId, token);
	}
}
