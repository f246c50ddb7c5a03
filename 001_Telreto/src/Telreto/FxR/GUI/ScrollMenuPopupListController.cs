/*
 * Feeds menu entries into a lazily built UI list: SetListItems collects item metadata, and the
 * list pulls rows through GetListItemCount and GetListItem, reusing recycled transforms.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Telreto.FxR.GUI {
	public class ScrollMenuPopupListController : ListControllerBase2 {

		private List<ScrollMenuPopupItemEntityMetaData> itemMetaList = new List<ScrollMenuPopupItemEntityMetaData>();

		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
			this.UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
		}

		public void SetListItems(System.Collections.ArrayList items) {
			// Entries that are not ScrollMenuPopupItemEntityMetaData are skipped; items must not
			// be null, and each call appends to what earlier calls added.
			foreach (object item in items) {
				ScrollMenuPopupItemEntityMetaData itemMetaData = item as ScrollMenuPopupItemEntityMetaData;
				if (itemMetaData != null) {
					itemMetaList.Add(itemMetaData);
				}
			}
			this.UiList.RefreshAll ();
			this.UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}

		public override int GetListItemCount ()
		{
			return itemMetaList.Count;
		}
		
		public override Transform GetListItem (int idx, Transform recycle)
		{
			Transform item = recycle;
			
			if (item == null) {
				item = this.MakeItemToAdd ();
			}
			
			// Every row prefab must carry a ScrollMenuPopupListItemController.
			ScrollMenuPopupListItemController itemController = item.GetComponent<ScrollMenuPopupListItemController> ();

			itemController.SetItemInfo (this.itemMetaList[idx]);
			
			return item;
		}
	}
}
