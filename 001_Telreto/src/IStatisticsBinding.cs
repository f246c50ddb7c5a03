/*
 * Declares an analytics backend contract covering session start and end, logging events with or
 * without parameters, ending timed events, and setting a user id.
 */
using System.Collections.Generic;

public interface IStatisticsBinding {
	void StartSession();
	void EndSession();
	void LogEvent(string eventName, bool isTimed);
	void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed);
	void EndTimedEvent(string eventName);
	void SetUserId(string userId);
}
