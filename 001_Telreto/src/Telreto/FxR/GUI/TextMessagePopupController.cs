/*
 * Popup controller that, after base initialization, keeps its view cast and stores the "msg"
 * metadata string when present.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class TextMessagePopupController : PopupController
	{
		private TextMessagePopupView textMessagePopupView;
		private string textMessage;
		
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
			
			textMessagePopupView = view as TextMessagePopupView;
			
			if(metaData["msg"] != null)
			{
				textMessage = metaData["msg"] as string;
			}
		}
	}
}
