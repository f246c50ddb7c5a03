/*
 * Popup controller that, once the base has initialized and metadata is present, shows the optional
 * "reward_msg" string on its reward view.
 */
namespace Telreto.FxR.GUI
{
	public class AlertRewardPopupController : PopupController
	{
		protected AlertRewardPopupView alertRewardPopupView;

		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);

			if(metaData == null) {
				return;
			}

			alertRewardPopupView = view as AlertRewardPopupView;
			
			if(metaData["reward_msg"] != null) {
				alertRewardPopupView.SetRewardMessage(metaData["reward_msg"] as string);
			}
		}
	}
}
