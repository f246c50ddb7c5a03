/*
 * Shows the localized description for a gotcha item: berserk and revival each have a text, and any
 * other GotchaType leaves the previous detail text in place.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GotchaItemPanelView : ViewBase 
	{
		[SerializeField]
		private UILabel2 detailText;

		public GotchaItemPanelView(){}

		public override void Init()
		{
			base.Init ();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetItem(GotchaType type)
		{
			switch (type)
			{
				case GotchaType.ITEM_BERSERK :
					detailText.text = TextManager.Instance["Items.berserk.Description"];
					break;
		
				case GotchaType.ITEM_REVIVAL :
					detailText.text = TextManager.Instance["Items.revival.Description"];
					break;
			}
		}
	}
}
