/*
 * Fills a key/code pair popup from its metadata and returns what the user entered. Init copies two
 * titles, two values and the code-part flag into the view, and the submit handler reads the key
 * and code back out of the view into a Hashtable that goes to OnOkayPressed. Subclasses such as
 * the migration popup call this Init first and then adjust the same view.
 */
using UnityEngine;
using System.Collections;


namespace Telreto.FxR.GUI
{
	public class KeyCodePairePopupController : PopupController 
	{	
		//--------------------------- public member variables ------------------------//
	
		//-------------------------- private member variables ------------------------//
		private KeyCodePairPopupView keyCodeView;


		//--------------------------------- MonoBehaviour Functions ------------------------//
		public KeyCodePairePopupController() {}

		public override void Init(EntityMetaData metadata)
		{
			base.Init(metadata);

			// Kept in a field because the submit handler reads from it, so Init must run before
			// the submit button is used.
			keyCodeView = view as KeyCodePairPopupView;
			KeyCodePairePopupEntityMetaData keyCodeMetaData =(metadata as KeyCodePairePopupEntityMetaData);
			
			// Metadata of any other type leaves the view's texts as they were.
			if(keyCodeMetaData != null) 
			{
				keyCodeView.SetKeyTitle(keyCodeMetaData.KeyTitle);
				keyCodeView.SetKeyValue(keyCodeMetaData.KeyValue);
				keyCodeView.SetCodeTitle(keyCodeMetaData.CodeTitle);
				keyCodeView.SetCodeValue(keyCodeMetaData.CodeValue);
				keyCodeView.SetShowCodePart(keyCodeMetaData.HideCode);
			}
		}
		
		protected override void OnDestroy() 
		{
			base.OnDestroy();
		}

		//---------------------------------- Event Listeners ------------------------------//
	

		public void OnSubmitButtonPressed()
		{
			Hashtable resultData = new Hashtable();
			resultData["key_value"] = keyCodeView.GetKey();
			resultData["code_value"] = keyCodeView.GetCode();
			OnOkayPressed(resultData);
		}


		//------------------------------ Private Functions ----------------------------//
	
		//############################# Public Functions ##############################//
	
		//****************************** Property ********************************

		//****************************** Event Listener ********************************
	
		//****************************** Delegate ********************************
		
		//****************************** Coroutine ********************************
	}
}
