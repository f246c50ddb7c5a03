/*
 * Implements the statistics binding by writing each call to the Unity log and sending nothing
 * elsewhere. isTimed is accepted but never changes the output.
 */
using Telreto;
using System.Collections.Generic;
using UnityEngine;

public class DummyStatisticsBinding : IStatisticsBinding
{
    public void StartSession()
    {
        Debug.Log("StatisticsManager => StatisticsSession Started");
    }

    public void EndSession()
    {
        Debug.Log("StatisticsManager => StatisticsSession Ended");
    }

    public void LogEvent(string eventName, bool isTimed)
    {
        Debug.Log("StatisticsManager => Event: " + eventName);
    }

    public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        // The parameters are serialized with a toJson extension for the log line.
        Debug.Log("StatisticsManager => Event: " + eventName + ", Parameters: " + parameters.toJson());
    }

    public void EndTimedEvent(string eventName)
    {
        Debug.Log("StatisticsManager => End Event: " + eventName);
    }

    public void SetUserId(string userId)
    {
        Debug.Log("StatisticsManager => User Id: " + userId);
    }
}
