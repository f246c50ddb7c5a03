/*
 * Registers the device for GCM push notifications and reports the resulting token to the server.
 * Start calls Register, which initializes GCM and, when the stored settings enable push, registers
 * with a sender ID picked by locale and installs the callbacks. The success callback starts a
 * coroutine that waits until the user is logged in, then calls the reg_push_token API at most once
 * per component instance. When unregistration succeeds, the push alert is turned off through
 * KakaoManager.
 */
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.FxR;
using Telreto.Plugins.KakaoGameCenter;

using UnityEngine;

public class PushManager : MonoBehaviour {
    public LocaleString GcmSenderLocaleId;
    
    private bool isPushRegistered = false;

    #region Instance
    private static bool didFindBefore = false;
    private static PushManager instance;
    protected static string lookupName  = "PushManager"; // or prefab name

    public static PushManager Instance {
        get
        {
            // if we aren't initialized yet, do so (only once)
            if (instance == null && !didFindBefore)
            {
                // check if the game object exists in the scene
                GameObject go = GameObject.Find(lookupName);
                if (go != null)
                {
                    instance = go.GetComponent<PushManager>();
                }
                else {
                    // Unlike the later branch, a missing object returns null without setting
                    // didFindBefore, so the scene is searched again on the next access.
                    return null;// we don't want to auto instantiate a push manager is this resource when not needed
                }
                if (instance == null) {
                    Debug.Log("Couldn't find GameObject: " + lookupName);
                }
                didFindBefore = true;
                return instance;
            }
            return instance;
            
        }
    }
    #endregion

    void Start()
    {
        Register();
    }

    public void Register()
    {

	    Debug.Log ("PushManager => Register");
	    GCM.Initialize ();
	    // Without settings storage, registration stops after GCM.Initialize; nothing is registered
	    // or retried from here.
	    if (ModelManager.Instance.SettingStorage == null) {
			Debug.Log ("PushManager => Register");
			return;
		}
		if (ModelManager.Instance.SettingStorage.Push)
		{
			var locale = LocalizationManager.Instance.LocaleType;
			var senderId = GcmSenderLocaleId.GetLocaleString(locale);
			GCM.Register(senderId);
			GCM.SetRegisteredCallback(OnRegistrationSucceededEvent);
			GCM.SetErrorCallback(OnRegistrationFailedEvent);
			GCM.SetUnregisteredCallback(OnUnregistrationSucceededEvent);
		}
    }

    IEnumerator RegisterPushAfterLogin(string regId)
    {
    	// Polls once per frame until login finishes, with no timeout.
    	while (!ModelManager.Instance.UserDataStorage.IsLogined)
    	{
    		yield return null;
    	}

    	// The flag is set before the API call, so only the first token per instance is sent, even
    	// if the call fails or registration succeeds again.
    	if (!isPushRegistered)
		{
			Debug.Log("send id: " + regId);
			isPushRegistered = true;
			ApiManager.Instance.CallApi("reg_push_token", new Hashtable { { "token", regId } },
				(Hashtable datas) => {
					Debug.Log(MiniJSON.jsonEncode(datas));
				},
				(int code, string message, Hashtable hashtable) => {
					Debug.Log(message);
				}
			);
		}
    }

    // Callback function for GCM registration failure
    private void OnRegistrationFailedEvent(string s)
    {
        Debug.Log("push reg error: " + s);
    }

    // Callback function for GCM registration success
    private void OnRegistrationSucceededEvent(string regId)
    {
        Debug.Log("push id: " + regId);
		// The coroutine starts only if the Push setting is on when this callback runs.
		if (ModelManager.Instance.SettingStorage.Push)
		{
			StartCoroutine(RegisterPushAfterLogin(regId));
		}
    }

    private void OnUnregistrationSucceededEvent(string regId)
    {
		// Both result handlers ignore what they receive.
		KakaoManager.Instance.SetPushAlert(false,
            (System.Collections.Hashtable result) => {
                    return;
            },

            (Error error) => {
                return;
            }
        );
    }

    void OnKakaoSucceed(System.Collections.Hashtable succeed) {
        Debug.Log("Push: OnKakaoSucceed: " + MiniJSON.jsonEncode(succeed));
    }

    void OnKakaoFailed(Error error) {
        Debug.Log("Push: OnKakaoFailed: " + error.Message);
    }

    public void Unregister()
    {
        GCM.Unregister();
    }
    // Update is called once per frame
    void Update()
    {
    }
}
