/*
 * Text-entry popup controller. Init shows an optional "sub_msg" and stores an optional string
 * callback from "okay_action_type_string". Pressing okay runs the base handling, then passes the
 * text field's current value to that callback.
 */
using System;
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI
{
	public class AlertTextFieldPopupController : PopupController
	{
		protected AlertTextFieldPopupView alertTextFieldPopupView;
		private Action<string> _okayActionTypeString;

		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);

			if (view != null)
				alertTextFieldPopupView = view as AlertTextFieldPopupView;
			
			if (metaData["sub_msg"] != null) {
				alertTextFieldPopupView.SetSubMessage(metaData["sub_msg"] as string);
			}
			
			if (metaData["okay_action_type_string"] != null) {
				_okayActionTypeString = metaData["okay_action_type_string"] as Action<string>;
			}
		}
		
		public override void OnOkayPressed()
		{
			base.OnOkayPressed();
			
			// Skipped when no callback was supplied or the view is not the text-field type, so
			// okay then does only the base handling.
			if (_okayActionTypeString != null && alertTextFieldPopupView != null) {
				_okayActionTypeString(alertTextFieldPopupView.TextFieldValue);
			}
		}
	}
}
