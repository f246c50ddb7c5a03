/*
 * Passes each call on to the shared EtcPlugin instance, adding platform checks and default
 * arguments. Session start, GCM sender id, referrer and log printing are passed on only when
 * running on Android. The test device id is read only on iOS players and is null on other
 * platforms. Init, Load, Show, parameter, timeout and reward calls are passed on for every
 * platform. Both classes create their instance the first time Instance is read.
 */
using AdFresca;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AdFresca
{
	public class Plugin
	{
		private static Plugin _instance;
			
		public Plugin ()
		{
		}

		public static Plugin Instance {
			get
			{
				if (_instance == null) {
					_instance = new Plugin ();
				} 
				return _instance;
			}
		}


		public void Init(String apiKey)
		{
			EtcPlugin.Instance.Init(apiKey);
		}

		public void SetGCMSenderId(String gcmSenderId)
		{
			if (Application.platform == RuntimePlatform.Android) {
				EtcPlugin.Instance.SetGCMSenderId(gcmSenderId);
			}
		}

		public void StartSession()
		{
			if (Application.platform == RuntimePlatform.Android) {
				EtcPlugin.Instance.StartSession ();
			}
		}

        /// <summary>
        /// Uses event index 1 as the default, so Load() behaves the same as Load(1).
        /// </summary>
        public void Load()
        {
            Load(1);
        }
	
		public void Load(int eventIndex)
		{
			EtcPlugin.Instance.Load(eventIndex);
		}
	
		public void Show()
		{
			EtcPlugin.Instance.Show();
		}

		public void CloseDefaultView()
		{
			EtcPlugin.Instance.CloseDefaultView();
		}

		public void SetNumberOfInAppPurchases(int numberOfInAppPurchases)
		{
			EtcPlugin.Instance.SetNumberOfInAppPurchases(numberOfInAppPurchases);
		}

		public void SetCustomParameter(int index, long value)
		{
			EtcPlugin.Instance.SetCustomParameter(index, value);
		}

		public void SetCustomParameter(int index, bool value)
		{
			EtcPlugin.Instance.SetCustomParameter(index, value);
		}

		public void SetTimeoutInterval(int timeoutInterval)
		{
			EtcPlugin.Instance.SetTimeoutInterval(timeoutInterval);
		}

		public void SetPrintTestDeviceId(bool isPrinting)
		{
			EtcPlugin.Instance.SetPrintTestDeviceId(isPrinting);
		}

		public string TestDeviceId()
		{
			// On any other platform this returns null, not the empty string that EtcPlugin gives,
			// so callers must check for null.
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				return EtcPlugin.Instance.TestDeviceId();
			}

			return null;
		}

		public void PrintTestDeviceIdByLog()
		{
			if (Application.platform == RuntimePlatform.Android) {
				EtcPlugin.Instance.PrintTestDeviceIdByLog();
			}
		}

		public void PrintReferrerByLog()
		{
			if (Application.platform == RuntimePlatform.Android) {
				EtcPlugin.Instance.PrintReferrerByLog();
			}
		}

		public void SetReferrer(string referrer)
		{
			if (Application.platform == RuntimePlatform.Android) {
				EtcPlugin.Instance.SetReferrer(referrer);
			}
		}

        /// <summary>
        /// Uses the unsynchronized check as the default, the same as calling
        /// CheckRewardItems(false).
        /// </summary>
        public void CheckRewardItems()
        {
            CheckRewardItems(false);
        }

		public void CheckRewardItems(bool isSynchronized)
		{
			EtcPlugin.Instance.CheckRewardItems(isSynchronized);
		}

		/// <summary>
		/// Returns whatever list EtcPlugin builds. With the EtcPlugin shown, that is a new empty
		/// list on every call.
		/// </summary>
		public IList<RewardItem> GetAvailableRewardItems()
		{
			return EtcPlugin.Instance.GetAvailableRewardItems ();
		}
	}
}
