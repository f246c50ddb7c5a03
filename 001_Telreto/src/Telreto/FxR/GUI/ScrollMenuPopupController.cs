/*
 * Opens a scroll menu popup and hands its item list to the child list controller; the metadata
 * classes keep the items, text, sprite name and URL under string keys of the base metadata.
 */
using UnityEngine;
using System.Collections;

namespace Telreto.FxR.GUI {
	public class ScrollMenuPopupController : PopupController {

		[SerializeField]
		ScrollMenuPopupListController listController;

		public override void Init (EntityMetaData metadata)
		{
			base.Init (metadata);

			ScrollMenuPopupEntityMetaData scrollMenuPopupData = metadata as ScrollMenuPopupEntityMetaData;
			// Any other metadata type or an unassigned listController leaves the list empty.
			if (scrollMenuPopupData != null && listController != null) {
				listController.SetListItems(scrollMenuPopupData.Items);
			}
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}
	}

	public class ScrollMenuPopupEntityMetaData : PopupEntityMetaData {
		public System.Collections.ArrayList Items {
			get {
				// Returns null when the stored value is missing or not an ArrayList; the item
				// getters below do the same for non-string values.
				return this["item_list"] as System.Collections.ArrayList;
			}

			set {
				this["item_list"] = value;
			}
		}
	}

	public class ScrollMenuPopupItemEntityMetaData : EntityMetaData {
		public string ItemText {
			get {
				return this["item_text"] as string;
			}

			set {
				this["item_text"] = value;
			}
		}

		public string ItemSpriteName {
			get {
				return this["item_sprite_name"] as string;
			}

			set {
				this["item_sprite_name"] = value;
			}
		}

		public string ItemUrl {
			get {
				return this["item_url"] as string;
			}

			set {
				this["item_url"] = value;
			}
		}
	}
}
