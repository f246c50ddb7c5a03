/*
 * Sends a session start when the component awakes or the app resumes, and a session end when the
 * app pauses or quits.
 */
using UnityEngine;

public class FoxAnalyticsSession : MonoBehaviour
{
	void Awake ()
	{
        FoxPlugin.sendStartSession();
	}

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            FoxPlugin.sendEndSession();
        }
        else
        {
            FoxPlugin.sendStartSession();
        }
    }

    void OnApplicationQuit()
	{
        FoxPlugin.sendEndSession();
	}
}
