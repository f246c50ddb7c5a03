/*
 * Exposes an analytics front end held by a scene object. Instance finds the StatisticsManager
 * component by GameObject name. Start creates the binding from StatisticsBindingFactory and opens
 * its session, and OnDestroy ends it. Every logging method forwards to the binding and does
 * nothing while the binding is null, which includes any call made before Start. Two static helpers
 * format the current local time for log values.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine;
using Telreto.FxR;

public class StatisticsManager : MonoBehaviour
{
    /// <summary>
    /// Set after the first lookup whether or not it succeeds, so GameObject.Find runs at most once
    /// and a failed lookup leaves Instance null for every later call.
    /// </summary>
    static bool didFindBefore = false;

    static StatisticsManager instance;

    protected static string lookupName = "StatisticsManager";
    public static StatisticsManager Instance {
        get {
            if (instance == null && !didFindBefore)
            {
                GameObject found = GameObject.Find(lookupName);
                instance = found != null ? found.GetComponent<StatisticsManager>() : null;
                if (instance == null)
                {
                    Debug.Log("Couldn't find GameObject: " + lookupName);
                }
                didFindBefore = true;
                
                return instance;
            }

            return instance;
        }
    }

    IStatisticsBinding binding;

	void Start ()
	{
        binding = StatisticsBindingFactory.MakeBinding();

        if (binding != null)
        {
            binding.StartSession();
        }
	}

    void OnDestroy()
    {
        if (binding != null)
        {
            binding.EndSession();
        }
    }

    public void LogEvent(string eventName, bool isTimed)
    {
        if (binding != null)
        {
            binding.LogEvent(eventName, isTimed);
        }
    }    

    /// <summary>
    /// These shorthand overloads pass isTimed as false.
    /// </summary>
    public void LogEvent(string eventName)
    {
        this.LogEvent(eventName, false);
    }

    public void LogEventWithParameters(string eventName, Dictionary<string, string> param, bool isTimed)
    {
        if (binding != null)
        {
            binding.LogEventWithParameters(eventName, param, isTimed);
        }
    }    

    public void LogEventWithParameters(string eventName, Dictionary<string, string> param)
    {
        this.LogEventWithParameters(eventName, param, false);
    }

    public void EndTimedEvent(string eventName)
    {
        if (binding != null)
        {
            binding.EndTimedEvent(eventName);
        }
    }

    public void SetUserId(string userId)
    {
        if (binding != null)
        {
            binding.SetUserId(userId);
        }
    }

    /// <summary>
    /// Fields are not zero-padded, so a single-digit month or minute prints as one digit.
    /// DateTime.Now is local time.
    /// </summary>
    public static string GetNowForLog()
    {
        return string.Format("{0}.{1}.{2} {3}:{4}",
            DateTime.Now.Year,
            DateTime.Now.Month,
            DateTime.Now.Day,
            DateTime.Now.Hour,
            DateTime.Now.Minute);
    }

    public static string GetNowForRangedLog()
    {
        return string.Format("{0}.{1}.{2}",
           DateTime.Now.Year,
           DateTime.Now.Month,
           DateTime.Now.Day);
    }
}
