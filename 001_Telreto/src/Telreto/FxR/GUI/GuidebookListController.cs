/*
 * Feeds a lazy UI list with rows of guidebook actors or weapons. The row count is cached in
 * savedListItemCount. It is recomputed on Init, whenever ListType is set and whenever the sorter
 * raises SortingChanged, and each recount also refreshes the list and scrolls it back to the
 * front. GetListItem slices the id list for the requested row and then fills or hides each
 * portrait slot.
 */
using UnityEngine;
using System;

namespace Telreto.FxR.GUI
{
	public class GuidebookListController : ListControllerBase2
	{
		public enum GuidebookItemType
		{
			Actor,
			Weapon,
			Party
		}
		[SerializeField]
		private GuidebookItemType listType;
		[SerializeField]
		private GuidebookSorter sorter;

		private int savedListItemCount;

		/// <summary>
		/// Sets the number of entries per row used for the row count. It has to equal the row
		/// prefab's Portraits, or rows and ids will not line up.
		/// </summary>
		public static int MAX_SLOT_INLINE = 6;

		/// <summary>
		/// 어떤 리스트를 보여줄 것인가.
		/// </summary>
		public GuidebookItemType ListType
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
			base.Init(metaData);

			savedListItemCount = GetNewestListItemCount();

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

		private void OnItemListChanged()
		{
			savedListItemCount = GetNewestListItemCount();

			UiList.RefreshAll();

			UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
		}

		public override int GetListItemCount()
		{
			return savedListItemCount;
		}

		/// <summary>
		/// Rounds up so that a partial last row still counts: 14 actors give ceil(14 / 6) = 3 rows.
		/// Party and any other type give 0, which empties this list while the party tab is shown.
		/// </summary>
		public int GetNewestListItemCount()
		{
			GuidebookStorage guidebookStorage = ModelManager.Instance.GuidebookStorage;
			if (guidebookStorage != null)
			{
				switch (listType)
				{
					case GuidebookItemType.Actor:
						return (int)Math.Ceiling((double)guidebookStorage.ActorCount / MAX_SLOT_INLINE);

					case GuidebookItemType.Weapon:
						return (int)Math.Ceiling((double)guidebookStorage.WeaponCount / MAX_SLOT_INLINE);

					default:
						return 0;
				}
			}
			return 0;
		}

		public override Transform GetListItem(int idx, Transform recycle)
		{
			Transform item = recycle;

			if (item == null)
			{
				item = MakeItemToAdd();
			}

			GuidebookStorage guidebookStorage = ModelManager.Instance.GuidebookStorage;
			GuidebookItemController guidebookItemController = item.GetComponent<GuidebookItemController>();

			switch (listType)
			{
				case GuidebookItemType.Actor:
					// Row idx covers the ids from idx * Portraits onward. With 6 portraits, row 2
					// takes ids 12 to 17, and any slot past the end of the list is switched off.
					var strTagsTemp1 = ImprovedGetRange(guidebookStorage.heroIds, idx * guidebookItemController.Portraits, guidebookItemController.Portraits);

					for (int i = 0; i < guidebookItemController.Portraits; i++)
					{
						if (i < strTagsTemp1.Count)
						{
							guidebookItemController.SetTargetItem(i, strTagsTemp1[i]);
						}
						else
						{
							guidebookItemController.SetTargetItem(i, false);
						}
					}
					break;

				case GuidebookItemType.Weapon:
					var strTagsTemp2 = ImprovedGetRange(guidebookStorage.weaponIds, idx * guidebookItemController.Portraits, guidebookItemController.Portraits);
					for (int i = 0; i < guidebookItemController.Portraits; i++)
					{
						if ( i < strTagsTemp2.Count)
						{
							guidebookItemController.SetTargetItem(i, strTagsTemp2[i]);
						}
						else
						{
							guidebookItemController.SetTargetItem(i, false);
						}
					}
					break;
			}
			return item;
		}

		private System.Collections.Generic.List<string> ImprovedGetRange(System.Collections.Generic.List<string>target, int idx, int count)
		{
			// Clamps the count at the end of the list. With 14 ids, idx 12 and count 6, 18 >= 14,
			// so count becomes 2 and ids 12 and 13 are returned.
			if (idx + count >= target.Count)
			{
				count = target.Count - idx;
			}

			return target.GetRange(idx, count);
		}
	}
}
