/*
 * Adds the send-mail and request button labels, each under its own key, to the key/code pair
 * metadata; RequestMigrationPopupController sets them on its view.
 */
namespace Telreto.FxR.GUI
{
	public class RequestMigrationPopupEntityMetaData : KeyCodePairePopupEntityMetaData 
	{
		//------------------------------ Public Properties --------------------------//
		public string SendMailButtonTitle
		{
			get { return this["send_mail_title"] as string; }
			set { this["send_mail_title"] = value; }	
		}

		public string RequestButtonTitle
		{
			get { return this["requset_title"] as string; }
			set { this["requset_title"] = value; }	
		}

	}

}
