// Stand-in for the Google Cloud Messaging push bridge. Its calls go to the native side (printed by the
// engine's AndroidJavaClass stand-in); registering answers, as the push service would, with a
// registration id ("gcm-" and the sender id) once the game has set its registered callback, and
// unregistering answers the unregistered callback.
using System;
using UnityEngine;

public static class GCM
{
	const string ClassName = "com.google.android.gcm.GCMRegistrar";

	static string registrationId;
	static bool answerPending;
	static Action<string> registered;
	static Action<string> unregistered;

	public static void Initialize()
	{
		new AndroidJavaClass(ClassName).CallStatic("checkDevice");
	}

	public static void Register(string senderId)
	{
		new AndroidJavaClass(ClassName).CallStatic("register", senderId);
		registrationId = "gcm-" + senderId;
		answerPending = true;
		Answer();
	}

	public static void Unregister()
	{
		new AndroidJavaClass(ClassName).CallStatic("unregister");
		answerPending = false;
		if (unregistered != null) unregistered(registrationId);
	}

	public static void SetRegisteredCallback(Action<string> callback)
	{
		registered = callback;
		Answer();
	}

	public static void SetUnregisteredCallback(Action<string> callback)
	{
		unregistered = callback;
	}

	public static void SetErrorCallback(Action<string> callback)
	{
	}

	static void Answer()
	{
		if (!answerPending || registered == null) return;
		answerPending = false;
		registered(registrationId);
	}
}
