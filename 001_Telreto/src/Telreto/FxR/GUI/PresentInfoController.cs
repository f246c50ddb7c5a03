/*
 * Fills the present-point start panel from UserDataStorage and passes the receive button on to the
 * enclosing PresentPointController. The parent is found by searching down from the scene root, so
 * the first PresentPointController under that root is used.
 */
namespace Telreto.FxR.GUI {
	using UnityEngine;
	public class PresentInfoController : LocaleController {
		
		private PresentPointController parentController;
		private PresentInfoView presentInfoView;
		
		public override void Init(EntityMetaData metaData) {
			base.Init(metaData);
			
			this.parentController = this.transform.root.GetComponentInChildren<PresentPointController>();
			this.presentInfoView = this.view as PresentInfoView;
			
			// Set Datas from UserDataStorage
			if (ModelManager.Instance.UserDataStorage != null)
			{
				presentInfoView.SetPresentPoint(
					ModelManager.Instance.UserDataStorage.Present_point,
					ModelManager.Instance.UserDataStorage.Target_point
				);
				presentInfoView.SetPresentBoast(ModelManager.Instance.UserDataStorage.PrsentBoast,
					ModelManager.Instance.UserDataStorage.PresentBoastMax);
				presentInfoView.SetPresentRanking(ModelManager.Instance.UserDataStorage.PresentRanking,
					ModelManager.Instance.UserDataStorage.PresentRankingMax);
				presentInfoView.SetReceivableValue(ModelManager.Instance.UserDataStorage.Receivable_Present);
				// The background choice depends on Receivable_Present being above zero; for
				// example 0 gives the false state.
				presentInfoView.SetButtonBackground( ModelManager.Instance.UserDataStorage.Receivable_Present > 0 );
				}
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		public void OnReceiveButtonPressed()
		{
			// With no parent controller the press does nothing; otherwise the start panel is
			// replaced by the gacha panel.
			if(this.parentController != null)
			{
				this.parentController.ChangePresentPointPanel(
					PresentPointController.PanelType.Gotcha
				);
			}
		}
	}
}
