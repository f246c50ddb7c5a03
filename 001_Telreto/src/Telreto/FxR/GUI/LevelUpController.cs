/*
 * Runs the level-up screen. The player picks one actor or weapon as the target through a popup,
 * then picks ingredient items through a second popup, and the controller sends both to the
 * "training/levelup/" API. The target is kept in levelUpTargetModel and the ingredients in
 * levelUpSourceModels. After each change, SetSourceItems runs before SetTargetItem so the exp
 * preview is computed from the current ingredient list. Trophy selection counts on the shared
 * inventory are zeroed on init, on reset and on destroy, and an inventory lock change drops locked
 * ingredients. On success the target is reloaded from the inventory and a result popup opens; a
 * target at max level is then cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class LevelUpController : ControllerBase
    {
        [SerializeField]
        private string forgePopupListPath;

        /// <summary>
        /// Slot controllers filled in order by SetSourceItems. The first N slots show the N
        /// ingredients and the rest are set empty.
        /// </summary>
        [SerializeField]
        private List<LevelUpSourceItemController> sourceItem;

        /// <summary>
        /// The chosen actor or weapon, or null when none is chosen. After a successful level-up it
        /// is replaced by the matching inventory instance.
        /// </summary>
        private IngredientModel levelUpTargetModel;

        /// <summary>
        /// The chosen ingredients. This list is only changed through SetSourceItems, which also
        /// refreshes the slot controllers.
        /// </summary>
        private List<IngredientModel> levelUpSourceModels;

        private LevelUpView levelUpView;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            // Every display call below goes through this reference, so the attached view has to be
            // a LevelUpView.
            levelUpView = view as LevelUpView;
            levelUpTargetModel = null;
            levelUpSourceModels = new List<IngredientModel>();
            // Trophy counts left over from an earlier selection are zeroed, so the first
            // ingredient popup starts from zero.
            ModelManager.Instance.InventoryStorage.ResetTrophySelect();

            // This handler is removed again in OnDestroy.
            ModelManager.Instance.InventoryStorage.LockChanged += OnLockChange;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The manager or its storage may already be gone at teardown, so both the unsubscribe
            // and the trophy reset are guarded.
            if (ModelManager.Instance != null && ModelManager.Instance.InventoryStorage != null)
            {
                ModelManager.Instance.InventoryStorage.LockChanged -= OnLockChange;

                foreach (var trophy in ModelManager.Instance.InventoryStorage.Trophys)
                {
                    // Selection counts are stored on the shared trophy models, so they are zeroed
                    // here rather than left set on leaving the screen.
                    trophy.SelectedCount = 0;
                }
            }
        }

        private void OnLockChange()
        {
            InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
            // Keeps only ingredients that are unlocked now. For example, three chosen items with
            // one newly locked leaves two.
            List<IngredientModel> unlockedItems = levelUpSourceModels.FindAll(delegate(IngredientModel m) { return !inventoryStorage.IsLocked(m); });
            // Sources are set before the target because SetTargetItem reads levelUpSourceModels to
            // compute the exp preview.
            SetSourceItems(unlockedItems);
            SetTargetItem(levelUpTargetModel, false);
        }

        // Use this for initialization
        void Start()
        {
            StatisticsManager.Instance.LogEvent("levelup");
        }

        void OnClickTargetButton(GameObject sender)
        {
            // The lists are copied item by item because a List<ActorModel> or List<WeaponModel>
            // cannot be passed where a List<IngredientModel> is expected.
            List<IngredientModel> actors = new List<IngredientModel>();
            foreach (ActorModel acatorModel in ModelManager.Instance.InventoryStorage.Actors)
                actors.Add(acatorModel);

            List<IngredientModel> weapons = new List<IngredientModel>();
            foreach (WeaponModel weaponModel in ModelManager.Instance.InventoryStorage.Weapons)
                weapons.Add(weaponModel);

            // The popup calls OnSelectedTargetItems with the chosen model or with null. Passing
            // the current target lets the popup show it as selected.
            ForgeTargetListEntityMetaData metaData = new ForgeTargetListEntityMetaData
            {
                ConfirmAction = OnSelectedTargetItems,
                TargetActorItems = actors,
                TargetWeaponItems = weapons,
                SelectedTargetModel = levelUpTargetModel,
                IsSortable = true
            };

            metaData.ForgeType = ForgeTargetListController.ForgeType.LevelUp;

            GUIController.Instance.OpenEntityPopup("Popup/ForgeSourceListPopup/ForgeTargetListPopupPanel", metaData);
        }

        void OnSelectedTargetItems(IngredientModel selectedItem)
        {
            // The preview flag is true only while no ingredients have been chosen yet.
            if (selectedItem != null)
                SetTargetItem(selectedItem, levelUpSourceModels.Count == 0);
            else
                SetTargetItem(null, false);

            // Re-applies the unchanged ingredient list so the slots and view are redrawn after the
            // popup closes.
            SetSourceItems(levelUpSourceModels);
        }

        void OnClickSourceButton(GameObject sender)
        {
            if (levelUpTargetModel == null)
            {
                // Without a target, the alert's action leads straight into the target popup.
                PopupUtil.ShowAlertPopupTextKey("LevelUp.TargetSelectPopup", () => { OnClickTargetButton(gameObject); });
            }
            else
            {
                ForgeSourceListPopupEntityMetaData metaData = new ForgeSourceListPopupEntityMetaData();
                metaData.IsMultiSelect = true;
                metaData.NeedMaxLevel = false;
                metaData.ConfirmAction = 
                    delegate(List<IngredientModel> selectedItems)
                    {
                        // Same order as in OnLockChange: the ingredients first, then the target,
                        // so the preview uses the new selection.
                        SetSourceItems(selectedItems);
                        SetTargetItem(levelUpTargetModel, false);
                    };
                // The popup gets its own copy, so its edits do not touch levelUpSourceModels until
                // ConfirmAction runs.
                metaData.SelectedItems = levelUpSourceModels.ConvertAll<IngredientModel>(delegate(IngredientModel m) { return m; });
                if( null != metaData.SelectedItems )
                {
                    // Trophies outside the current ingredient list have their selection count
                    // zeroed, so only trophies already chosen keep a count when the popup opens.
                    foreach(var ingredient in ModelManager.Instance.InventoryStorage.Trophys)
                    {
                        if (metaData.SelectedItems.Contains(ingredient))
                            continue;
                        else
                        {
                            ingredient.SelectedCount = 0;
                        }
                    }
                }

                // Prevents the target from being picked as its own ingredient.
                metaData.DisabledItems = new List<IngredientModel> { levelUpTargetModel };
                metaData.DisableSlotItems = true;

                GUIController.Instance.OpenEntityPopup("Popup/ForgeSourceListPopup/LevelUpSourceListPopupPanel", metaData);
            }

        }

        /// <summary>
        /// Builds the "ingredients" request value: one hashtable per ingredient with item_type,
        /// inven_key converted to int, and amount. Actors and weapons always send an amount of 1,
        /// while trophies send SelectedCount; for example, a trophy with 3 selected sends amount 3.
        /// The type checks are exact, so a model of any other runtime type only logs a warning and
        /// is left out of the list.
        /// </summary>
        private ArrayList MakeIngredientsList()
        {
            ArrayList list = new ArrayList();
            foreach (IngredientModel ingredient in levelUpSourceModels)
            {
                if (ingredient.GetType() == typeof(ActorModel))
                {
                    ActorModel model = ingredient as ActorModel;
                    list.Add(new Hashtable
            {
                {"item_type", "character"},
                {"inven_key", System.Convert.ToInt32(model.InventoryKey)},
                {"amount", 1}
            });
                }
                else if (ingredient.GetType() == typeof(WeaponModel))
                {
                    WeaponModel model = ingredient as WeaponModel;
                    list.Add(new Hashtable
            {
                {"item_type", "weapon"},
                {"inven_key", System.Convert.ToInt32(model.InventoryKey)},
                {"amount", 1}
            });
                }
                else if (ingredient.GetType() == typeof(TrophyModel))
                {
                    TrophyModel model = ingredient as TrophyModel;
                    list.Add(new Hashtable
            {
                {"item_type", "trophy"},
                {"inven_key", System.Convert.ToInt32(model.InventoryKey)},
                {"amount", model.SelectedCount}
            });
                }
                else
                    Debug.LogWarning("Warning:Not Handled ModelType(type:" + ingredient.GetType() + ")");
            }
            return list;
        }

        void OnClickLevelUpButton(GameObject sender)
        {
            // Both a target and at least one ingredient are required, or the button does nothing.
            if (levelUpTargetModel == null)
                return;

            if (levelUpSourceModels.Count == 0)
                return;

            //첨가 재료가 SR급 이상인 경우 확인메시지
            RankDataStorage rankStorage = ModelManager.Instance.RankDataStorage;
            // If the rank storage reports any ingredient's rank as high, a confirmation popup is
            // shown before anything is sent.
            List<IngredientModel> highRankIngredient = levelUpSourceModels.FindAll(delegate(IngredientModel m) { return rankStorage.IsHigh(m.Rank); });

            if (highRankIngredient.Count != 0)
            {
                // Fever data is requested again first, and the API is called only from that
                // request's callback. With the alert, this happens only on OK.
                PopupUtil.ShowAlertPopupOKCancel("Forge.LevelUp.HighRankSourceAlert", () => { FeverManager.Instance.ForceRequestFeverData(() => { CallLevelUpApi(); }, null);; });
            }
            else
                FeverManager.Instance.ForceRequestFeverData(() => { CallLevelUpApi(); }, null);
        }

        private void CallLevelUpApi()
        {
            // The button checks are repeated because this runs later from a callback.
            if (levelUpTargetModel == null)
                return;

            if (levelUpSourceModels.Count == 0)
                return;

            string api = "training/levelup/";
            Hashtable param = new Hashtable();
            // The level before the call, which OnSuccessLevelUp compares against to choose the
            // popup type.
            int prevLevel = levelUpTargetModel.Level;
            // The endpoint suffix follows the target type, giving "training/levelup/character" or
            // "training/levelup/weapon". Any other type logs a warning and sends nothing.
            if (levelUpTargetModel.GetType() == typeof(ActorModel))
            {
                api = api + "character";
                ActorModel actor = levelUpTargetModel as ActorModel;
                param.Add("inven_key", System.Convert.ToInt32(actor.InventoryKey));
            }
            else if (levelUpTargetModel.GetType() == typeof(WeaponModel))
            {
                api = api + "weapon";
                WeaponModel weapon = levelUpTargetModel as WeaponModel;
                param.Add("inven_key", System.Convert.ToInt32(weapon.InventoryKey));
            }
            else
            {
                Debug.LogWarning("Warning:Not Handled ModelType(type:" + levelUpTargetModel.GetType() + ")");
                return;
            }
            param.Add("ingredients", MakeIngredientsList());

            // This overlay is closed in both the success callback and the error callback.
            PopupUtil.ShowLoadingOverlayPopupText(TextManager.Instance["LevelUp.Loading"]);

            ApiManager.Instance.CallApi(api, param,
                delegate(Hashtable data)
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    OnSuccessLevelUp(data, prevLevel);
                },

                delegate(int code, string msg, Hashtable paramm)
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    // Code -8 gets an OK/Cancel prompt whose OK loads the shop info and then opens
                    // the shop popup on the "ruby2" entry. All other codes go to the generic
                    // handler.
                    if (code == -8)
                    {
                        ErrorHandleUtil.HandleApiErrorWithOKCancel(code, msg, () => {
                            PopupEntityMetaData metaData = new PopupEntityMetaData();
                            metaData.PressedPlus = "ruby2";
                            metaData.SoundType = SoundType.NORMAL_POPUP.ToString();
                            PageInfoUtil.LoadShopInfo(ShopInfoMatch.Reverse("ruby2"), () => {
                                GUIController.Instance.OpenEntityShopPopup(metaData);
                            });
                        });
                    }
                    else
                        ErrorHandleUtil.HandleApiError(code, msg, paramm);
                });
        }

        void OnSuccessLevelUp(Hashtable data, int prevLevel)
        {
            // The ingredients are emptied and the target is swapped for its inventory entry first,
            // so newLevel reads the refreshed model.
            ClearSourceItems();
            RefreshTargetItem();

            int newLevel = levelUpTargetModel.Level;
            GotchaPopupEntityMetaData metaData = new GotchaPopupEntityMetaData();
            metaData.SoundType = SoundType.LEVEL_UP_POPUP.ToString();
            if (levelUpTargetModel.GetType() == typeof(ActorModel))
            {
                ActorModel actor = levelUpTargetModel as ActorModel;
                // A temporary SlotModel object, parented under this controller, carries the actor
                // into the popup, and the popup's OK action destroys it.
                SlotModel tmpSlotModel = new GameObject("tmpSlot").AddComponent<SlotModel>();
                tmpSlotModel.transform.parent = transform;

                tmpSlotModel.ActorModel = ModelManager.Instance.InventoryStorage.GetActorByKey(actor.InventoryKey);
                metaData.Slot = tmpSlotModel;

                metaData.OkayAction = delegate { Destroy(tmpSlotModel.gameObject); };

            }
            else if (levelUpTargetModel.GetType() == typeof(WeaponModel))
            {
                WeaponModel weapon = levelUpTargetModel as WeaponModel;
                metaData.Weapon = ModelManager.Instance.InventoryStorage.GetWeaponByKey(weapon.InventoryKey);
            }

            // For example, level 5 to 7 shows UPGRADE, and 5 to 5 shows INFO.
            if (newLevel > prevLevel)
                metaData.Popup = GotchaPopupType.UPGRADE.ToString();
            else
                metaData.Popup = GotchaPopupType.INFO.ToString();

            // The response must contain a "bonus" table with a "name" string, which is shown as
            // the success grade.
            Hashtable bonus = data["bonus"] as Hashtable;
            string gradeText = bonus["name"] as string;
            metaData.SuccessGrade = gradeText;

            GUIController.Instance.OpenEntityPopup("Popup/InfoPopup/InfoPopupPanel", metaData);

            // A max-level target is cleared together with the ingredients and trophy counts.
            // Otherwise the target stays selected for the next round.
            if (levelUpTargetModel.IsMaxLevel)
                ResetTargetItem();
            else
                SetTargetItem(levelUpTargetModel, false);
        }

        /// <summary>
        /// Replaces the target with the inventory entry that has the same InventoryKey, searched
        /// within the list for the target's own type. If no entry matches, Find returns null and
        /// the target becomes null.
        /// </summary>
        void RefreshTargetItem()
        {
            if (levelUpTargetModel != null)
            {
                if (levelUpTargetModel.GetType() == typeof(ActorModel))
                {
                    List<ActorModel> actors = ModelManager.Instance.InventoryStorage.Actors;
                    levelUpTargetModel = actors.Find(delegate(ActorModel a)
                    {
                        if (a.InventoryKey == levelUpTargetModel.InventoryKey)
                            return true;
                        return false;
                    });
                }
                else if (levelUpTargetModel.GetType() == typeof(WeaponModel))
                {
                    List<WeaponModel> weapons = ModelManager.Instance.InventoryStorage.Weapons;
                    levelUpTargetModel = weapons.Find(delegate(WeaponModel w)
                    {
                        if (w.InventoryKey == levelUpTargetModel.InventoryKey)
                            return true;
                        return false;
                    });
                }
                else
                    Debug.LogWarning("Warning:Not Handled ModelType(type:" + levelUpTargetModel.GetType() + ")");
            }
        }

        /// <summary>
        /// Stores the target and redraws it; with null, only the target display is cleared. The exp
        /// shown comes from the target's CurExp and MaxExp and from the sum of the current
        /// ingredients' IngredientExp, so ingredients must be set before this is called.
        /// </summary>
        public void SetTargetItem(IngredientModel item, bool isPreview)
        {
            levelUpTargetModel = item;
            levelUpView.ClearTarget();

            if (levelUpTargetModel != null)
            {
                int curLvExp = levelUpTargetModel.CurExp;
                int maxLvExp = levelUpTargetModel.MaxExp;
                int totalSourcesExp = GetSelectedSourceItemExp();

                if (levelUpTargetModel.GetType() == typeof(ActorModel))
                {
                    ActorModel actor = levelUpTargetModel as ActorModel;
                    // Actors put Speed and weapons put Cooltime in the same stat argument, both
                    // cast to int.
                    levelUpView.SetTarget(actor.skinName, actor.Level, (int)actor.Attack, (int)actor.Speed, TextManager.Instance["Hero." + actor.Id + ".Name"], actor.Rank);
                }
                else if (levelUpTargetModel.GetType() == typeof(WeaponModel))
                {
                    WeaponModel weapon = levelUpTargetModel as WeaponModel;
                    levelUpView.SetTarget(weapon.keyImageValue, weapon.Level, (int)weapon.Attack, (int)weapon.Cooltime, TextManager.Instance["Weapon." + weapon.Id + ".Name"], weapon.Rank);
                }
                else
                    Debug.LogWarning("Warning:Not Handled Target ModelType(type:" + levelUpTargetModel.GetType() + ")");

                // The model computes the resulting level, exp ratio and commission from the
                // current ingredient list.
                IngredientModel.LevelUpResultInfo resultInfo = levelUpTargetModel.GetIngredientResult(levelUpSourceModels);

                levelUpView.SetExpInfo(maxLvExp, curLvExp, totalSourcesExp, resultInfo.ExpRatio, isPreview);
                levelUpView.SetResultLevel(resultInfo.Level);
                levelUpView.SetCommissionInfo(resultInfo.Commission);
            }
        }

        void ClearSourceItems()
        {
            SetSourceItems(null);
            levelUpView.ClearSource();
        }

        private void SetSourceItems(List<IngredientModel> items)
        {
            // The argument is copied because callers such as OnSelectedTargetItems and
            // OnLockChange's source may pass levelUpSourceModels itself, which is cleared next.
            if (items != null)
                items = new List<IngredientModel>(items);
            // Cleared after the argument is copied; a null argument leaves no ingredients.
            levelUpSourceModels.Clear();

            if (items != null)
            {
                levelUpSourceModels.AddRange(items);
                levelUpView.SetSource(items);
            }
            else
                levelUpView.ClearSource();

            int cnt = 0;
            // Fills slots in order. For example, with 4 slots and 2 ingredients, slots 0 and 1
            // show items and slots 2 and 3 are set empty.
            foreach (LevelUpSourceItemController child in sourceItem)
            {
                if (cnt < levelUpSourceModels.Count)
                    child.SetSourceModel(levelUpSourceModels[cnt]);
                else
                    child.SetEmpty();

                cnt++;

            }
        }

        /// <summary>
        /// A plain sum of IngredientExp over the ingredients; an empty list gives 0.
        /// </summary>
        int GetSelectedSourceItemExp()
        {
            int exp = 0;
            foreach (IngredientModel model in levelUpSourceModels)
            {
                exp += model.IngredientExp;
            }
            return exp;
        }

        /// <summary>
        /// Clears the target, then the ingredients, then the trophy selection counts.
        /// </summary>
        public void ResetTargetItem()
        {
            SetTargetItem(null, false);
            ClearSourceItems();
            ModelManager.Instance.InventoryStorage.ResetTrophySelect();
        }
    }

}
