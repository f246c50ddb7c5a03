/*
 * Boast popup controller. After base initialization it finds the child friend list and gives it
 * the "prv_score" metadata value as its lower score bound. Closing drops every popup and returns
 * to the main page.
 */
namespace Telreto.FxR.GUI
{
	public class BoastToFriendController : PopupController
	{
	
		private BoastFriendListController friendListController;

		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);

			friendListController = GetComponentInChildren<BoastFriendListController>();

			friendListController.prvScore = (long)metaData["prv_score"];
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		
		}
		
		public void OnCloseButton()
		{
			GUIController.Instance.CloseEntityAllPopups();
			GUIController.Instance.OpenEntityPage("Page/Main/MainPanel");
		}
	}
}
