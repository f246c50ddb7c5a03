/*
 * Connects the game to the AdFresca plugin and turns its pending rewards into server calls. Start
 * picks the platform key, and on Android also a localized GCM sender id, then initializes the
 * plugin, starts a session and checks reward items. Platforms other than Android and iOS skip all
 * of it. When the app resumes and the out-game scene is loaded, GetAvailRewards reads the plugin's
 * available reward items, and CallRewardAPI sends each item's unique value to the server.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AdFresca;
using Telreto.FxR;
using Telreto.FxR.Api;

using Telreto.FxR.GUI;

using Telreto.FxR.Locale;

public class AdfreskaManager : MonoBehaviour 
{
    public string AndroidKey;
    public string IosKey;

    /// <summary>
    /// The sender id is looked up per locale, so each locale can carry its own value. An empty
    /// result only skips SetGCMSenderId; initialization and the session still run.
    /// </summary>
    public LocaleString GcmSenderLocaleId;

    void Start ()
    {
        if( Application.platform == RuntimePlatform.Android )
        {
            LocaleType localeType = LocalizationManager.Instance.LocaleType;
            string senderId = GcmSenderLocaleId.GetLocaleString( localeType );

            AdFresca.Plugin.Instance.Init(AndroidKey);
            if (!string.IsNullOrEmpty(senderId))
            {
                AdFresca.Plugin.Instance.SetGCMSenderId(senderId);
            }
            Plugin.Instance.StartSession();
            AdFresca.Plugin.Instance.CheckRewardItems();
        }
        else if( Application.platform == RuntimePlatform.IPhonePlayer )
        {
            AdFresca.Plugin.Instance.Init(IosKey);
            AdFresca.Plugin.Instance.StartSession();
            AdFresca.Plugin.Instance.CheckRewardItems();
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    public void OnApplicationPause(bool pause)
    {
        // pause is false when the app returns to the foreground. Rewards are fetched only then,
        // and only once the out-game scene has loaded.
        if (pause == false)
        {
            if (SceneLoadManager.Instance.IsOutGameLoaded == true)
            {
                GetAvailRewards();
            }
        }
    }

    public void GetAvailRewards()
    {
        Plugin plugin = Plugin.Instance;

        IList <RewardItem> items = plugin.GetAvailableRewardItems();
        Debug.Log("AdfreskaManager => Get Avail Rewards: Count = " + items.Count);
        foreach (RewardItem item in items)
        {
            Debug.Log("AdfreskaManager => Get Avail Rewards: name: " + item.name + ", quantity: " + item.quantity + ", uniqueValue: " + item.uniqueValue);
            // Each reward item triggers its own API call, so three available items mean three
            // separate requests.
            this.CallRewardAPI(item.uniqueValue);
        }
    }

    public void CallRewardAPI(string uniqueValue)
    {
        Hashtable parameters = new Hashtable()
                {
                    { "unique_value", uniqueValue },
                };
        Hashtable form = parameters;

        // Neither callback changes any state here; success and failure are only written to the
        // log.
        ApiManager.Instance.CallApi("adfresca_demand_reward", form, delegate(Hashtable data)
        {
            Debug.Log("AdfreskaManager => Got Reward");
        },
            delegate(int code, string msg, Hashtable param)
            {
                Debug.Log("AdfreskaManager => Failed to get Reward");
            }
        );
    }

}
