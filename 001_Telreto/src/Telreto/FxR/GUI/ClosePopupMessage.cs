/*
 * Button message component holding a popup reference, whose touch-blocker handler has an empty
 * body.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class ClosePopupMessage : UIButtonMessage
	{
		[SerializeField]
		private PopupController popup;

		public void OnTouchBlockerPressed()
		{
		}
	}
}
