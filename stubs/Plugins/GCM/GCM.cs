// Stand-in for the Google Cloud Messaging push bridge: registers nothing and never calls back.
using System;

public static class GCM
{
	public static void Initialize()
	{
	}

	public static void Register(string senderId)
	{
	}

	public static void Unregister()
	{
	}

	public static void SetRegisteredCallback(Action<string> callback)
	{
	}

	public static void SetUnregisteredCallback(Action<string> callback)
	{
	}

	public static void SetErrorCallback(Action<string> callback)
	{
	}
}
