/*
 * A terms popup whose Init fills the inherited title and message labels and its own detail-button
 * label with texts from TextManager; OnDestroy only runs the base cleanup.
 */
using Holoville.HOTween;
using Telreto.FxR.GUI;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class JpTermsPopupView : PopupView
	{
		[SerializeField]
		private UILabel2 detailButtonLabel;

		public override void Init()
		{
			base.Init();

			this.titleLabel.text = TextManager.Instance["Login.JpTermsPopup.Title"];
			this.messageLabel.text = TextManager.Instance["Login.JpTermsPopup.Contents"];
			this.detailButtonLabel.text = TextManager.Instance["Login.JpTermsPopup.DetailButtonPopup"];
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}
