/*
 * Runs the rank-up screen: the player picks an actor or weapon, the matching recipe's ingredients
 * are checked against the inventory, and a confirmed rank-up is sent to the server. The target
 * popup calls back into OnSelectedTargetItems, which routes through SetTargetItem; that method
 * looks up the recipe, fills the view's ingredient slots and enables the button or shows an alert.
 * The selected model and its recipe are kept in fields so that the button handler, the API call
 * and its success and error callbacks all work on the same target. The button first requests fever
 * data and only then makes the rank-up call.
 */
using Telreto.FxR.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class RankUpController : ControllerBase
	{
		[SerializeField]
		private string forgePopupListPath;

		/// <summary>
		/// Current rank-up target; null means nothing is selected.
		/// </summary>
		private IngredientModel selectedTargetModel;

		private RankUpView rankUpView;

		/// <summary>
		/// Recipe looked up for the current target, or null if none exists; the API error handler
		/// reads it to choose a shop tab.
		/// </summary>
		private RecipeModel targetRecipe;

		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);

			rankUpView = view as RankUpView;
			selectedTargetModel = null;
		}

		/// <summary>
		/// Copies every inventory actor and weapon into IngredientModel lists and opens the target
		/// list popup in RankUp mode, with no preselection and sorting turned off.
		/// </summary>
		private void OnClickTargetButton(GameObject sender)
		{
			List<IngredientModel> targetActorItems = new List<IngredientModel>();

			foreach (ActorModel model in ModelManager.Instance.InventoryStorage.Actors)
			{
				targetActorItems.Add(model);
			}

			List<IngredientModel> targetWeaponItems = new List<IngredientModel>();

			foreach (WeaponModel model in ModelManager.Instance.InventoryStorage.Weapons)
			{
				targetWeaponItems.Add(model);
			}

			ForgeTargetListEntityMetaData forgeMetaData = new ForgeTargetListEntityMetaData
			{
				ConfirmAction = OnSelectedTargetItems,
				TargetActorItems = targetActorItems,
				TargetWeaponItems = targetWeaponItems,
				SelectedTargetModel = null,
				IsSortable = false
			};
			forgeMetaData.ForgeType = ForgeTargetListController.ForgeType.RankUp;
			GUIController.Instance.OpenEntityPopup("Popup/ForgeSourceListPopup/ForgeTargetListPopupPanel", forgeMetaData);
		}

		private void OnSelectedTargetItems(IngredientModel selectedItem)
		{
			selectedTargetModel = null;
			SetTargetItem(selectedItem);
		}

		#region 본인 소모 체크 함수 (돌파 가격 관련)

		/// <summary>
		/// Counts other inventory copies of the target that can be used up: same Id and Rank, at
		/// max level, a different InventoryKey, not equipped and not locked. The type check is
		/// exact, so any other model type returns 0. Example: a rank-3 max-level actor with three
		/// other rank-3 max-level copies, one of them equipped, gives 2.
		/// </summary>
		private int GetNonEquippedCloneAmount(IngredientModel model)
		{
			InventoryStorage invenStorage = ModelManager.Instance.InventoryStorage;

			if (model.GetType().Equals(typeof(ActorModel)))
			{
				ActorModel actorModel = model as ActorModel;

				List<ActorModel> models = ModelManager.Instance.InventoryStorage.Actors;
				InventoryStorage.EquipType t = InventoryStorage.EquipType.Actor;

				List<ActorModel> matchModels = models.FindAll(
					(ActorModel a) =>
					{
						if (a.Id == model.Id && a.Rank == model.Rank && a.IsMaxLevel && a.InventoryKey != actorModel.InventoryKey
							&& !invenStorage.IsEquipped(t, a.InventoryKey) && !invenStorage.IsLocked(a))
							return true;

						return false;
					});

				return matchModels.Count;
			}
			else if (model.GetType().Equals(typeof(WeaponModel)))
			{
				WeaponModel weaponModel = model as WeaponModel;

				List<WeaponModel> models = ModelManager.Instance.InventoryStorage.Weapons;
				InventoryStorage.EquipType t = InventoryStorage.EquipType.Weapon;

				List<WeaponModel> matchModels = models.FindAll(
					(WeaponModel w) =>
					{
						if (w.Id == model.Id && w.Rank == model.Rank && w.IsMaxLevel && w.InventoryKey != weaponModel.InventoryKey
						    && !invenStorage.IsEquipped(t, w.InventoryKey) && !invenStorage.IsLocked(w))
							return true;

						return false;
					});

				return matchModels.Count;
			}

			return 0;
		}

		/// <summary>
		/// Same count as GetNonEquippedCloneAmount, except that equipped and locked copies are
		/// included.
		/// </summary>
		private int GetCloneAmount(IngredientModel model)
		{
			InventoryStorage invenStorage = ModelManager.Instance.InventoryStorage;
			if (invenStorage == null)
				return 0;

			if (model.GetType().Equals(typeof(ActorModel)))
			{
				ActorModel actorModel = model as ActorModel;

				List<ActorModel> models = invenStorage.Actors;

				List<ActorModel> matchModels = models.FindAll(
				(ActorModel a) =>
				{
					if (a.Id == model.Id && a.Rank == model.Rank && a.IsMaxLevel && a.InventoryKey != actorModel.InventoryKey)
						return true;

					return false;
				});

				return matchModels.Count;
			}
			else if (model.GetType().Equals(typeof(WeaponModel)))
			{
				WeaponModel weaponModel = model as WeaponModel;

				List<WeaponModel> models = ModelManager.Instance.InventoryStorage.Weapons;

				List<WeaponModel> matchModels = models.FindAll(
				(WeaponModel w) =>
				{
					if (w.Id == model.Id && w.Rank == model.Rank && w.IsMaxLevel && w.InventoryKey != weaponModel.InventoryKey)
						return true;

					return false;
				});

				return matchModels.Count;
			}

			return 0;
		}

		#endregion

		/// <summary>
		/// The view page and recipe are reset before anything else, so a null selection just leaves
		/// an empty page.
		/// </summary>
		public void SetTargetItem(IngredientModel selectedItem)
		{
			rankUpView.ResetIngerdientPage();
			targetRecipe = null;

			selectedTargetModel = selectedItem;

			if (selectedTargetModel != null)
			{
				targetRecipe = ModelManager.Instance.RecipeStorage.GetRecipe(selectedTargetModel);
				if (targetRecipe != null)
				{
					// Trophies get no target display, slots or button-state check, but still reach
					// the commission setup below.
					if (selectedTargetModel.GetType() != typeof(TrophyModel))
					{
						rankUpView.SetTarget(selectedTargetModel.GetSkinName(), selectedTargetModel.Level, selectedTargetModel.GetName(),
						         selectedTargetModel.Rank, targetRecipe.NewRank);
						SetRecipe(selectedTargetModel, targetRecipe);

						

						// Alert order: the level is checked first, then whether counting equipped
						// or locked copies would be enough, and only then the general failure.
						if (selectedTargetModel.IsMaxLevel && IsIngredientsPrepared(selectedTargetModel, targetRecipe))
						{
							rankUpView.SetRankUpButtonEnabled(true);
						}
						// 레벨이 맥스 레벨이 아님.
						else if (selectedTargetModel.IsMaxLevel == false)
						{
							PopupUtil.ShowAlertPopupTextKey("RankUp.NotMaxLevelAlert");
							rankUpView.SetRankUpButtonEnabled(false);
						}
						// 레벨이 맥스 레벨이며, 본인을 제외하면 승급이 가능해짐
						else if (IsIngredientsPreparedIgnoringEquiped(selectedTargetModel, targetRecipe))
						{
							PopupUtil.ShowAlertPopupTextKey("RankUp.ImpossibleIncludeEquippedAlert");
							rankUpView.SetRankUpButtonEnabled(false);
						}
						else
						{
							PopupUtil.ShowAlertPopupTextKey("RankUp.ImpossibleAlert");
							rankUpView.SetRankUpButtonEnabled(false);
						}
					}

					// Runs for any item that has a recipe, including trophies.
					rankUpView.RankupButtonSetting(targetRecipe.Commission, targetRecipe.CommissionValue.ToString());
				}
				else
				{
					// With no recipe, the alert depends on whether the current rank is one that
					// can rank up at all.
					if (ModelManager.Instance.RankDataStorage.CanRankUp(selectedTargetModel.Rank) == true)
					{
						// 승급 불가능. 등급이 부족해서. 랭크 확장 기대 멘트를 해주자.
						// 레시피가 없을 수 있음
						PopupUtil.ShowAlertPopupTextKey("RankUp.NoRecipeAlert");
					}
					else
					{
						// 승급 불가능. 해당 등급이 승급 불가한 등급이여서.
						PopupUtil.ShowAlertPopupTextKey("RankUp.ImpossibleRankAlert");
					}
				}
			}
		}

		/// <summary>
		/// Returns false on the first ingredient that falls short. "Self_Same" is checked against
		/// usable copies of the target; any other Id is checked against the trophy count for that
		/// Id. An empty ingredient list returns true.
		/// </summary>
		bool IsIngredientsPrepared(IngredientModel targetModel, RecipeModel recipeModel)
		{
			foreach (RecipeModel.Ingredient ingredient in recipeModel.IngredientList)
			{
				if (ingredient.Id == "Self_Same")
				{
					if (ingredient.Amount > GetNonEquippedCloneAmount(targetModel))
					{
						return false;
					}
				}
				else
				{
					if (ingredient.Amount > ModelManager.Instance.InventoryStorage.GetTrophyCount(ingredient.Id))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Like IsIngredientsPrepared, but it counts equipped and locked copies as well. It only
		/// decides which alert to show, and never enables the button.
		/// </summary>
		bool IsIngredientsPreparedIgnoringEquiped(IngredientModel targetModel, RecipeModel recipeModel)
		{
			foreach (RecipeModel.Ingredient ingredient in recipeModel.IngredientList)
			{
				if (ingredient.Id == "Self_Same")
				{
					if (ingredient.Amount > GetCloneAmount(targetModel))
					{
						return false;
					}
				}
				else
				{
					if (ingredient.Amount > ModelManager.Instance.InventoryStorage.GetTrophyCount(ingredient.Id))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Fills exactly three ingredient slots: ingredients beyond the third are not shown, and
		/// missing ones get empty slots. Example: a recipe with two ingredients fills slots 0 and
		/// 1, and slot 2 is empty.
		/// </summary>
		void SetRecipe(IngredientModel targetModel, RecipeModel recipeModel)
		{
			if (recipeModel != null)
			{
				for (int i = 0; i < 3; ++i)
				{
					if (i < recipeModel.IngredientList.Count)
					{
						RecipeModel.Ingredient ingredient = recipeModel.IngredientList[i];

						int ableAmount = 0;
						string skinName = null;
						string ingredientName = null;
						bool isOwnClone = false;
						
						if (ingredient.Id == "Self_Same")
						{
							ingredientName = targetModel.GetName();
							skinName = targetModel.GetSkinName();
							// The slot shows the same count that IsIngredientsPrepared checks, so
							// the slot display and the button state match.
							ableAmount = GetNonEquippedCloneAmount(targetModel); // 본인 소모 대상 수
							isOwnClone = true;
						}
						else
						{
							// The display name comes from the text key "<Id>.Name".
							string keyName = string.Format("{0}.Name", ingredient.Id);
							ingredientName = TextManager.Instance[keyName];
							skinName = ModelManager.Instance.LocalDataStorage.GetTrophySkinName(ingredient.Id);
							ableAmount = ModelManager.Instance.InventoryStorage.GetTrophyCount(ingredient.Id);
						}
						
						rankUpView.SetIngerdientSlotList(skinName, ingredientName, ableAmount, ingredient.Amount, isOwnClone);
					}
					else
					{
						rankUpView.SetEmptyIngerdientSlotList();
					}
				}
			}
		}

		private void OnClickRankUpButton(GameObject sender)
		{
			// CallRankUpApi runs only as the callback of the fever data request.
			FeverManager.Instance.ForceRequestFeverData(CallRankUpApi, null);
		}

		private void CallRankUpApi()
		{
			// The endpoint suffix ("character" or "weapon") and the inven_key parameter depend on
			// the exact runtime type of the target; any other type logs a warning and sends
			// nothing.
			string reqApiCommand = "training/rankup/";

			Hashtable param = new Hashtable();

			if (selectedTargetModel.GetType() == typeof(ActorModel))
			{
				reqApiCommand += "character";

				ActorModel actorModel = selectedTargetModel as ActorModel;
				param.Add("inven_key", Convert.ToInt32(actorModel.InventoryKey));
			}
			else if (selectedTargetModel.GetType() == typeof(WeaponModel))
			{
				reqApiCommand += "weapon";

				WeaponModel weaponModel = selectedTargetModel as WeaponModel;
				param.Add("inven_key", Convert.ToInt32(weaponModel.InventoryKey));
			}
			else
			{
				Debug.LogWarning("Warning:Not Handled ModelType(type:" + selectedTargetModel.GetType() + ")");
				return;
			}

			PopupUtil.ShowLoadingOverlayPopupText(TextManager.Instance["RankUp.Loading"]);
			
			// Both the success and the error paths close the loading overlay opened above.
			ApiManager.Instance.CallApi(reqApiCommand, param, OnSuccessRankUp, delegate(int code, string msg, Hashtable hash)
				{
					GUIController.Instance.CloseEntityAllOverlayPanels();
					
					// For code -8 the player gets an OK/Cancel choice; on OK the shop opens at the
					// tab matching the recipe's commission type. A commission of any other type
					// leaves the tab name null.
					if (code == -8)
					{
						ErrorHandleUtil.HandleApiErrorWithOKCancel(code, msg, () =>
						{
							string loadShopTabName = null;
							if (targetRecipe.Commission == CommissionType.Crystal)
								loadShopTabName = "crystal";
							else if (targetRecipe.Commission == CommissionType.Ruby)
								loadShopTabName = "ruby2";

							EntityMetaData metaData = new PopupEntityMetaData
							{
								PressedPlus = loadShopTabName,
                                SoundType = SoundType.NORMAL_POPUP.ToString(),
							};
							
							PageInfoUtil.LoadShopInfo(ShopInfoMatch.Reverse(loadShopTabName), () => { GUIController.Instance.OpenEntityShopPopup(metaData); });
						});
					}
					else
						ErrorHandleUtil.HandleApiError(code, msg, hash);
				});
		}

		/// <summary>
		/// Builds the result popup from the refreshed inventory entry, looked up by InventoryKey,
		/// not from the stored model.
		/// </summary>
		private void OnSuccessRankUp(Hashtable data)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			
			GotchaPopupEntityMetaData metaData = new GotchaPopupEntityMetaData();
            metaData.SoundType = SoundType.LEVEL_UP_POPUP.ToString();

			if (selectedTargetModel.GetType() == typeof(ActorModel))
			{
				ActorModel actorModel = selectedTargetModel as ActorModel;

				// A temporary SlotModel object is parented to this controller to carry the actor
				// into the popup, and it is destroyed when the popup's OK action runs.
				SlotModel tmpSlotModel = new GameObject("tmpSlot").AddComponent<SlotModel>(); // 타입만 다를 뿐이지 슬롯 관련 연출은 할 필요 없다.
				tmpSlotModel.transform.parent = this.transform;
				tmpSlotModel.ActorModel = ModelManager.Instance.InventoryStorage.GetActorByKey(actorModel.InventoryKey);

				metaData.Slot = tmpSlotModel;

				metaData.OkayAction = () =>
				{
					GameObject.Destroy(tmpSlotModel.gameObject);
				};
			}
			else if (selectedTargetModel.GetType() == typeof(WeaponModel))
			{
				WeaponModel weaponModel = selectedTargetModel as WeaponModel;
				metaData.Weapon = ModelManager.Instance.InventoryStorage.GetWeaponByKey(weaponModel.InventoryKey);
			}
			else
			{
				Debug.LogWarning("Warning:Not Handled ModelType(type:" + selectedTargetModel.GetType() + ")");
			}

			// Reads the success grade from response["bonus"]["name"].
			Hashtable bonus = data["bonus"] as Hashtable;
			string successGrade = bonus["name"] as string;

			metaData.SuccessGrade = successGrade;
			metaData.Popup = GotchaPopupType.RANK_UP.ToString();
			
			GUIController.Instance.OpenEntityPopup("Popup/InfoPopup/InfoPopupPanel", metaData);

			// Clears the selection so the finished target is no longer shown.
			ResetTargetItem();
		}

		/// <summary>
		/// Clears only the selection and the view page; targetRecipe keeps its last value.
		/// </summary>
		public void ResetTargetItem()
		{
			selectedTargetModel = null;
			if (rankUpView != null)
			{
				rankUpView.ResetIngerdientPage();
			}
		}
	}
}
