/*
 * Provides one shared instance, created on first read of Instance, that takes an API key, session,
 * event, parameter, referrer and reward calls. Every void member returns without acting.
 * TestDeviceId returns an empty string, and GetAvailableRewardItems returns a new empty list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace AdFresca
{
	public class EtcPlugin
	{
		private static EtcPlugin _instance;

		public EtcPlugin ()
		{

		}

		public static EtcPlugin Instance {
			get
			{
				// The instance is created on the first read and then reused, so all later calls
				// share one object.
				if (_instance == null) {
					_instance = new EtcPlugin ();
				} 
				return _instance;
			}
		}

		public void Init(String apiKey)
		{
		}

		public void SetGCMSenderId(String gcmSenderId)
		{
		}

		public void StartSession()
		{
		}

		public void Load(int eventIndex)
		{
		}

		public void Show()
		{
		}

		public void CloseDefaultView()
		{
		}

		public void SetNumberOfInAppPurchases(int numberOfInAppPurchases)
		{
		}

		public void SetCustomParameter(int index, long value)
		{
		}

		public void SetCustomParameter(int index, bool value)
		{
		}

		public void SetTimeoutInterval(int timeoutInterval)
		{
		}

		public void SetPrintTestDeviceId(bool isPrinting)
		{
		}

		public string TestDeviceId()
		{
			return String.Empty;
		}

		public void PrintTestDeviceIdByLog()
		{
		}

		public void PrintReferrerByLog()
		{
		}

		public void SetReferrer(string referrer)
		{
		}

		public void CheckRewardItems(bool isSynchronized)
		{
		}

		public IList<RewardItem> GetAvailableRewardItems()
		{
			// A new list is built on each call, so callers always get a non-null result. Changing
			// it has no effect on later results.
			IList<RewardItem> nonNullAvailableRewardItems = new List<RewardItem>();
			return nonNullAvailableRewardItems;
		}
	}
}
