/*
 * Sets the forge result label to its localized text when the view initializes.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class ForgeView : ViewBase
	{
		[SerializeField]
		private UILabel2 resultLabel;

		public override void Init()
		{
			base.Init();
			this.resultLabel.text = TextManager.Instance["Forge.ForgeMain.Result"];
		}
	}
}
