/*
 * Shows the terms popup: Init looks up a platform-specific terms URL in the cached config_ui table
 * and keeps it, the detail button opens that URL, and the cancel button shows a localized message
 * popup instead.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR.Common;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	public class JpTermsPopupController : PopupController 
	{	
		//--------------------------- public member variables ------------------------//
	
		//-------------------------- private member variables ------------------------//
		private string usingTermUrl;

		//--------------------------------- MonoBehaviour Functions ------------------------//
		public JpTermsPopupController() {}

		public override void Init(EntityMetaData metaData) 
		{
			base.Init(metaData);
			
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			// Without a config_ui Hashtable in the cache, usingTermUrl stays null and the detail
			// button only logs.
			if(cache["config_ui"] is Hashtable) 
			{
				Hashtable config = cache["config_ui"] as Hashtable;
				string postfix = string.Empty;
				
				// The lookup key is UsingTerm plus the suffix plus _url, so an iPhone build reads
				// UsingTerm_Ios_url and any other platform reads UsingTerm_Andro_url.
				if(Application.platform == RuntimePlatform.IPhonePlayer){
					postfix = "_Ios";
				}else {
					postfix="_Andro";
				}	
				// The as cast leaves null when the key is missing or holds something other than a
				// string.
				usingTermUrl = config["UsingTerm"+postfix+"_url"] as string;
			}
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		//---------------------------------- Event Listeners ------------------------------//
		private void OnDetailButton() 
		{
			if(usingTermUrl != null) 
				OpenURLUtil.OpenURL(usingTermUrl);
			else
				Debug.Log("UsingTermUrl is null !");
		}

		private void OnCancelButton() 
		{
			PopupUtil.ShowTextMessagePopup(TextManager.Instance["Login.JpTermsPopup.CancelMessage"]);
		}
		
		//------------------------------ Private Functions ----------------------------//
	
		//############################# Public Functions ##############################//
	
		//****************************** Property ********************************

		//****************************** Event Listener ********************************
	
		//****************************** Delegate ********************************
		
		//****************************** Coroutine ********************************
	}
}
