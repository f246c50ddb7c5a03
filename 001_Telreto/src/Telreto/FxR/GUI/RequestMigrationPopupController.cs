/*
 * Extends the key/code popup for account migration. After the base Init fills the texts, Init sets
 * the code and expiry display from the code cached in UserDataStorage. The request button asks the
 * server for a new code and caches it. The send-mail button opens a mail draft with the user id
 * and code, and requests a code first when the cached one is not valid.
 */
using UnityEngine;
using System;

using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	public class RequestMigrationPopupController : KeyCodePairePopupController 
	{	
		//--------------------------- public member variables ------------------------//
	
		//-------------------------- private member variables ------------------------//
		private RequestMigrationPopupView requestView;
		

		//--------------------------------- MonoBehaviour Functions ------------------------//
		public RequestMigrationPopupController() {}

		public override void Init(EntityMetaData metadata)
		{
			// The base Init fills titles and values from the metadata first, so the storage-based
			// code below overwrites any code the metadata carried.
			base.Init(metadata);

			requestView = view as RequestMigrationPopupView;
			RequestMigrationPopupEntityMetaData requestMetaData =(metadata as RequestMigrationPopupEntityMetaData);
			
			if(requestMetaData != null && requestView != null) 
			{
				requestView.SetSendMailButtonLabel(requestMetaData.SendMailButtonTitle);
				requestView.SetRequestButtonLabel(requestMetaData.RequestButtonTitle);
			}

			if(ModelManager.Instance.UserDataStorage.HasMigrationCode)
			{
				requestView.SetCodeValue(ModelManager.Instance.UserDataStorage.CachedMigrationCode);
				requestView.SettingText(RequestMigrationPopupView.LabelType.Code);
				
				// The expiry is cached as text and converted back to a number to compare with
				// TimeUtil.UnixTimeNow: with an expiry of 1000 and a current time of 900 the date
				// is shown, while at 1100 the expired label is shown instead.
				if(ModelManager.Instance.UserDataStorage.HasMigrationExpiryDate)
				{
					double migrationExpiryDate = 
									Convert.ToDouble(ModelManager.Instance.UserDataStorage.CachedMigrationExpiryDate);
					
					if(TimeUtil.UnixTimeNow() < migrationExpiryDate)
					{
						requestView.SetExpiryDate(migrationExpiryDate);
					}
					else
					{
						requestView.SettingText(RequestMigrationPopupView.LabelType.ExpiryDateOver);
					}
				}
				else {
					requestView.SetExpiryDate(false);
				}
			}					
			else {
				requestView.SetCodeValue(string.Empty);
				requestView.SetExpiryDate(false);	
				requestView.SettingText(RequestMigrationPopupView.LabelType.GuideLine);
			}
		}
		
		protected override void OnDestroy() 
		{
			base.OnDestroy();
		}

		//---------------------------------- Event Listeners ------------------------------//
		public void OnRequestMigrationButtonPressed()
		{
			CallRequestMigration();
		}

		private void CallRequestMigration(System.Action onSuccess = null)
		{
			// The loading overlay is closed in both the success and the failure callback; on
			// failure nothing else happens, so onSuccess never runs.
			PopupUtil.ShowLoadingOverlayPopupTextKey("Login.StableLabels.RequestMigrationOverlay");

			ApiManager.Instance.CallApi
			(
				"request_migration",
				null,
				(data) =>
				{
					GUIController.Instance.CloseEntityPopupExceptTooltip();

					string migrationCode = data["migration_code"] as string;
					double expiryDate = (double)data["migration_expire"];

					if(migrationCode != null)
					{
						ModelManager.Instance.UserDataStorage.CachedMigrationCode = migrationCode;
						ModelManager.Instance.UserDataStorage.CachedMigrationExpiryDate = expiryDate.ToString();
					}
					requestView.SetCodeValue(data["migration_code"] as string);
					requestView.SettingText(RequestMigrationPopupView.LabelType.Code);
					requestView.SetExpiryDate(expiryDate);

					// Runs after the cache and view are updated, so a follow-up such as
					// SendMailMigration reads the new code.
					if(onSuccess != null)
						onSuccess();
				},
				(code, msg, param) => 
				{
					GUIController.Instance.CloseEntityPopupExceptTooltip();
				}
			);
		}

		public void OnSendMailButtonPressed()
		{
			// With no valid cached code, a code is requested first, and the mail opens only after
			// that request succeeds.
			if(ModelManager.Instance.UserDataStorage.IsValidMigrationCode())
			{
				SendMailMigration();
			}
			else {
				CallRequestMigration(
					() => SendMailMigration()
				);
			}
		}

		private void SendMailMigration()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append("mailto:");
			builder.Append("?subject=");
			builder.Append(System.String.Empty);
			builder.Append("&body="); 
			builder.Append(TextManager.Instance["Login.StableLabels.MigrationIdTitle"]);
			builder.Append("  :  "); 
			builder.Append(StringUtil.GetUserID(ApiManager.Instance.AuthData.Id)); 
			builder.Append("\n"); 
			builder.Append(TextManager.Instance["Login.StableLabels.MigrationCodeTitle"]); 
			builder.Append("  :  "); 
			builder.Append(ModelManager.Instance.UserDataStorage.CachedMigrationCode); 
			
			// The draft has no recipient and an empty subject; its body is the id line and the
			// code line separated by a newline. EscapeUriString percent-encodes the spaces and the
			// newline, so a space becomes %20 and the newline %0A, while the ? & = : separators
			// are left as they are.
			string url = Uri.EscapeUriString(builder.ToString()); 
			Application.OpenURL(url);
		}

		//------------------------------ Private Functions ----------------------------//
	
		//############################# Public Functions ##############################//
	
		//****************************** Property ********************************

		//****************************** Event Listener ********************************
	
		//****************************** Delegate ********************************
		
		//****************************** Coroutine ********************************
	}
}
