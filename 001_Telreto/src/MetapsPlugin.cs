/*
 * Starts MetapsPluginAndroid on Start and sends an install report, attaching the current thread to
 * the JNI first on Android. The plugin events are attached in OnEnable and detached in OnDisable,
 * so a disabled component gets no callbacks. LaunchOfferWall opens the offer wall with the API
 * manager's auth id and token once initialization has finished. Otherwise it shows an error popup.
 */
using UnityEngine;
using Telreto.FxR;
using Telreto.FxR.Api;

public class MetapsPlugin : MonoBehaviour
{
	private static string METAPS_APP_ID = "YOUR_METAPS_APP_ID";
	
	// Use this for initialization
	void Start()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJNI.AttachCurrentThread();
		}
		
		MetapsPluginAndroid.Initialize(METAPS_APP_ID, true, MetapsPluginAndroid.SdkModeProduction());
		MetapsPluginAndroid.RunInstallReport();
	}

	void OnEnable()
	{
		MetapsPluginAndroid.retrievePoints += MetapsRetrivePoints;
		MetapsPluginAndroid.finalizeOfferOnError += MetapsFinalizeOfferOnError;
	}
	
	void OnDisable()
	{
		MetapsPluginAndroid.retrievePoints -= MetapsRetrivePoints;
		MetapsPluginAndroid.finalizeOfferOnError -= MetapsFinalizeOfferOnError;
	}

	void MetapsRetrivePoints(int points, MetapsPluginAndroid.Offer offer)
	{
	}

	void MetapsFinalizeOfferOnError(MetapsPluginAndroid.Offer offer)
	{
	}
	
	public static void LaunchOfferWall()
	{		
		if (ApiManager.Instance == null)
		{
			return;
		}

		if (MetapsPluginAndroid.IsInitializationFinished())
		{
			MetapsPluginAndroid.LaunchOfferWall(ApiManager.Instance.AuthData.Id, ApiManager.Instance.AuthData.Token);
		}
		else
		{
			PopupUtil.ShowAlertPopupTextKey("Error.MetapsInitError");
		}
	}
}
