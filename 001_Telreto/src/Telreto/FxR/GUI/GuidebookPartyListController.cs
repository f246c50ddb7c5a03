/*
 * Feeds a lazy UI list with one GuidebookPartyItemController per party while ListType is Party.
 * For any other type the cached count is 0 and the list is empty. The count is recomputed, and the
 * list refreshed and scrolled to the front, on Init, on every ListType assignment and whenever the
 * party sorter raises SortingChanged.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GuidebookPartyListController : ListControllerBase2
	{
		[SerializeField]
		private GuidebookListController.GuidebookItemType listType;
		[SerializeField]
		private GuidebookPartySorter sorter;
		private int savedListCount;

		/// <summary>
		/// 어떤 리스트를 보여줄 것인가.
		/// </summary>
		public GuidebookListController.GuidebookItemType ListType
		{
			get
			{
				return listType;
			}
			set
			{
				listType = value;
				OnItemListChanged();
			}
		}

		public override void Init(EntityMetaData metaData)
		{
			savedListCount = GetNewestListItemCount();
			base.Init(metaData);
			UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);

			if (sorter != null)
			{
				sorter.SortingChanged += OnItemListChanged;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (sorter != null)
			{
				sorter.SortingChanged -= OnItemListChanged;
			}
		}

		public override Transform GetListItem(int idx, Transform recycle)
		{
			Transform item = recycle;

			if (item == null)
			{
				item = MakeItemToAdd();
			}

			var partyItemController = item.GetComponent<GuidebookPartyItemController>();

			// Rows for other types are returned without being filled.
			switch (listType)
			{
				case GuidebookListController.GuidebookItemType.Party:
					partyItemController.SetItem(idx);
					break;
			}


			return item;
		}


		public override int GetListItemCount()
		{
			return savedListCount;
		}

		public int GetNewestListItemCount()
		{
			GuidebookStorage guidebookStorage = ModelManager.Instance.GuidebookStorage;
			if (guidebookStorage != null)
			{
				switch (listType)
				{

					case GuidebookListController.GuidebookItemType.Party:
						// There is one row per party, so row idx maps directly to PartyIds[idx] in
						// SetItem.
						return ModelManager.Instance.PartyStorage.PartyListSize;

					default:
						return 0;
				}
			}
			return 0;
		}

		private void OnItemListChanged()
		{
			savedListCount = GetNewestListItemCount();
			UiList.RefreshAll();
			UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
		}
	}
}
