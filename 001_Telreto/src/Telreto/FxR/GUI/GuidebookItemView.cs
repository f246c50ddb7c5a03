/*
 * Shows a grid of guidebook slots, each made of a background, a picture, a rank icon and a new
 * badge. guideList and stringTags are parallel lists matched by index. Init turns every slot on
 * and hides its badge. Callers then fill a slot by index with an actor or a weapon: the matching
 * StringTag takes the item id, and the background reflects collected state and inventory
 * ownership. Data is written only when the index is valid in both lists.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class GuidebookItemView : ViewBase
	{
		[SerializeField]
		private List<StringTag> stringTags;

		[SerializeField]
		private List<GuidebookPortrait> guideList = new List<GuidebookPortrait>();

		public int Portraits
		{
			get
			{
				return guideList.Count;
			}
		}

		public override void Init()
		{
			base.Init();
			for (int i = 0; i < guideList.Count; i++)
			{
				SetTargetItem(i, true);
				guideList[i].SetNewBadge(false);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetTargetItem(int target, ActorModel actor, bool collected)
		{
			// Enabling comes first because SetEnable resets the background and picture to opaque
			// white, and the SetBackground call after it then applies any dimming. Only the upper
			// bound is checked, so a negative index throws from the List indexer.
			SetTargetItem(target, true);
			if (target < guideList.Count && target < stringTags.Count)
			{
				stringTags[target].StrTag = actor.Id;
				guideList[target].SetBackground(collected, ModelManager.Instance.InventoryStorage.ExistActor(actor.Id));
				guideList[target].SetRank(actor.Rank);
				guideList[target].SetPortrait(actor.skinName);
			}
		}

		public void SetTargetItem(int target, WeaponModel weapon, bool collected)
		{
			SetTargetItem(target, true);
			if (target < guideList.Count && target < stringTags.Count)
			{
				stringTags[target].StrTag = weapon.Id;
				guideList[target].SetBackground(collected, ModelManager.Instance.InventoryStorage.ExistWeapon(weapon.Id));
				guideList[target].SetRank(weapon.Rank);
				guideList[target].SetWeaponPortrait(weapon.keyImageValue);
			}
		}

		public void SetTargetItem(int target, bool enable)
		{
			if (target < guideList.Count)
			{
				guideList[target].SetEnable(enable);
			}
		}

		[System.Serializable]
		public class GuidebookPortrait
		{
			[SerializeField]
			protected UISlicedSprite guideBackground;

			[SerializeField]
			protected UITexture actorWeapon;

			[SerializeField]
			protected UISprite rankIcon;

			[SerializeField]
			protected UISprite newBadge;

			public void SetEnable(bool enable)
			{
				if (guideBackground != null)
				{
					guideBackground.enabled = enable;
					// Resets the colour so dimming from an earlier SetBackground does not carry
					// over; the rank icon keeps its colour.
					guideBackground.color = new Color(1f, 1f, 1f, 1f);
				}
				if (actorWeapon != null)
				{
					actorWeapon.enabled = enable;
					actorWeapon.color = new Color(1f, 1f, 1f, 1f);
				}
				if (rankIcon != null)
				{
					rankIcon.enabled = enable;
				}
			}

			/// <summary>
			/// There are three looks. Not collected gives the off sprite and a half-transparent
			/// picture. Collected and owned gives the on sprite, all opaque. Collected but not
			/// owned gives the on sprite with the background at alpha 0.2.
			/// </summary>
			public void SetBackground(bool collected, bool isExist)
			{
				if (!collected)
				{
					guideBackground.spriteName = "Guide_BG_Thumb_Off";
					guideBackground.color = new Color(1f, 1f, 1f, 1f);
					actorWeapon.color = new Color(1f, 1f, 1f, 0.5f);
				}
				else if (isExist)
				{
					guideBackground.spriteName = "Guide_BG_Thumb_On";
					guideBackground.color = new Color(1f, 1f, 1f, 1f);
					actorWeapon.color = new Color(1f, 1f, 1f, 1f);
				}
				else
				{
					guideBackground.spriteName = "Guide_BG_Thumb_On";
					guideBackground.color = new Color(1f, 1f, 1f, 0.2f);
					actorWeapon.color = new Color(1f, 1f, 1f, 1f);
				}
			}

			public void SetRank(string rank)
			{
				rankIcon.spriteName = ModelManager.Instance.RankDataStorage.GetIconName(rank);
			}

			public void SetPortrait(string path)
			{
				actorWeapon.mainTexture = ResourceManager.Instance.LoadThumbResource(path);
			}

			public void SetWeaponPortrait(string path)
			{
				actorWeapon.mainTexture = ResourceManager.Instance.LoadThumbResource(path);
			}

			public void SetNewBadge(bool setting)
			{
				newBadge.enabled = setting;
			}
		}
	}
}
