/*
 * One menu row shows its item text and, when pressed, opens the stored URL unless none was set.
 */
using UnityEngine;


namespace Telreto.FxR.GUI {
	public class ScrollMenuPopupListItemController : ListControllerBase {
		
		private ScrollMenuPopupListItemView scrollMenuPopupListItemView;

		private string itemUrl;
		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
			scrollMenuPopupListItemView = view as ScrollMenuPopupListItemView;
		}

		public void SetItemInfo(ScrollMenuPopupItemEntityMetaData info) {
			scrollMenuPopupListItemView.SetItemMenuName (info.ItemText);
			// itemUrl keeps the latest SetItemInfo value for OnButtonPressed.
			this.itemUrl = info.ItemUrl;
		}

		private void OnButtonPressed() {
			Debug.Log (itemUrl);
			if (itemUrl != null) {
				Api.OpenURLUtil.OpenURL (itemUrl);
			}
		}
	}
}
