/*
 * Controls one selectable entry in a forge ingredient list. One of the Set...ItemInfo methods
 * stores the model and fills the view, and RefreshItemInfo later redraws from that stored model. A
 * press toggles selection only while SetItemState has marked the item selectable. Each toggle
 * reports the model and its new state through OnSelectedAction.
 */
using System;
using Telreto.FxR.Common;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class ForgeListItemController : ControllerBase
	{
		private ForgeListItemView forgeListItemView;

		/// <summary>
		/// Invoked with the pressed item's model and its selection state after the toggle.
		/// </summary>
		public Action<IngredientModel, bool> OnSelectedAction;

		private IngredientModel savedModel;
		private bool isSelected;
		private bool isSelectable;

		public IngredientModel SavedModel
		{
			get { return savedModel; }
		}

		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
			forgeListItemView = view as ForgeListItemView;
		}

		private void OnItemPressed()
		{
			if(isSelectable) {
				SetItemSelected(!isSelected);

				if(OnSelectedAction != null)
				{
					OnSelectedAction(savedModel, isSelected);
				}
			}
		}

		public void RefreshItemInfo()
		{
			// Matches exact runtime types only, so a subclass of these models is not redrawn.
			// savedModel must already be set by a Set...ItemInfo call.
			if(savedModel.GetType() == typeof(ActorModel))
			{
				SetActorItemInfo(savedModel as ActorModel);
			} else if (savedModel.GetType() == typeof(WeaponModel))
			{
				SetWeaponItemInfo(savedModel as WeaponModel);
			} else if (savedModel.GetType() == typeof(TrophyModel))
			{
				SetTrophyItemInfo(savedModel as TrophyModel);
			}
		}

		public void SetItemExpInfo(IngredientModel model)
		{
			forgeListItemView.SetItemExpInfo(model.CurExp, model.MaxExp);
		}

		/// <summary>
		/// Does not check isSelectable, so callers can set the selection directly.
		/// </summary>
		public void SetItemSelected(bool isSelect)
		{
			isSelected = isSelect;
			forgeListItemView.SetItemSelect(isSelected);
		}

		public void SetItemState(string message, bool selectable)
		{
			forgeListItemView.SetStateMessage(message);
			isSelectable = selectable;
		}

		public void SetItemLock(bool isLock)
		{
			forgeListItemView.SetItemLock(isLock);
		}

		public void SetActorItemInfo(ActorModel actorModel)
		{
			savedModel = actorModel;
			string actorName = actorModel.GetName();
			string skinName = actorModel.GetSkinName();
			string gradeSkinName = actorModel.Rank;
			forgeListItemView.SetItemInfo(actorName, skinName, gradeSkinName, actorModel.Level.ToString());
		}

		public void SetWeaponItemInfo(WeaponModel weaponModel)
		{
			savedModel = weaponModel;
			string weaponName = weaponModel.GetName();
			string skinName = weaponModel.GetSkinName();
			string gradeSkinName = weaponModel.Rank;
			forgeListItemView.SetItemInfo(weaponName, skinName, gradeSkinName, weaponModel.Level.ToString());
		}

		public void SetTrophyItemInfo(TrophyModel trophyModel)
		{
			savedModel = trophyModel;
			string trophyName = trophyModel.GetName();
			string skinName = trophyModel.GetSkinName();
			// Trophies pass no grade or level, so only the name and skin are shown.
			forgeListItemView.SetItemInfo(trophyName, skinName);
		}
	}
}
