/*
 * Shows the gacha result: Init sets the treasure image from the "award_type" string, with unknown
 * names as AwardTypeEnum.None, and the okay button closes this popup and opens the present-point
 * popup again with no metadata.
 */
namespace Telreto.FxR.GUI
{
	using UnityEngine;
	
	public class PresentGotchaResultController : PopupController
	{
		private PresentGotchaResultView presentGotchaResultView;
		
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
			
			presentGotchaResultView = this.view as PresentGotchaResultView;
			presentGotchaResultView.SetTreasure(
				EnumParser.Parse<AwardTypeEnum>(metaData["award_type"] as string, AwardTypeEnum.None)
			);
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		#region Gotcha Result
		
		public void OnOkayButtonPressed()
		{
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			
			GUIController.Instance.OpenEntityPopup(
				"Popup/PresentPointPopup/PresentPointPopupPanel", null
			);
		}
		
		#endregion Gotcha Result
	}
}
