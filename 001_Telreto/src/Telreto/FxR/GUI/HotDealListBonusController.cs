/*
 * Shows one bonus slot of a hot-deal package and opens a detail popup when it is pressed. Reset
 * empties the slot and disables its collider; SetBonusInfo enables it, stores the id, and picks a
 * model layout with rank or a plain item layout. OnBonusPressed resolves the stored id again and
 * opens an info popup for actors and weapons, or a summary popup for trophies and other items. The
 * disabled collider and the empty-id guard keep an empty slot from opening anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI
{
    public class HotDealListBonusController : ControllerBase
    {
        /// <summary>
        /// Cast from the base view; may still be null before Init, so Reset fetches it when
        /// missing.
        /// </summary>
        private HotDealListBonusView bonusView;

        /// <summary>
        /// Null after Reset; presses are ignored while it is null or empty.
        /// </summary>
        private string bonusId;

        [SerializeField]
        private SummaryOpenOption summaryOpenOption;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            bonusView = view as HotDealListBonusView;
        }

        /// <summary>
        /// Fetches the view itself when Init has not set it yet, then clears the id and shows the
        /// empty state.
        /// </summary>
        public void Reset()
        {
            if (bonusView == null)
                bonusView = view as HotDealListBonusView;

            collider.enabled = false;
            bonusId = null;
            bonusView.SetEmpty();
        }

        public void SetBonusInfo(string id, int amount, bool isLimit)
        {
            collider.enabled = true;
            bonusId = id;
            
            LocalDataStorage localDataStorage = ModelManager.Instance.LocalDataStorage;
            GuidebookStorage guidebookStorage = ModelManager.Instance.GuidebookStorage;

            // The skin name is looked up for every bonus kind, models included.
            string skinName = localDataStorage.GetSkinNameById(bonusId);
            bool isModelBonus = IsModelBonus(bonusId);

            if (isModelBonus)
            {
                // Only the model layout shows a rank, taken from GuidebookStorage.
                bonusView.SetModelInfo(skinName, guidebookStorage.GetRank(bonusId), amount, isLimit);
            }
            else
            {
                bonusView.SetItemInfo(skinName, amount, isLimit);
            }
        }

        /// <summary>
        /// True for actors, weapons and any id that has a trophy skin name, so trophies also get
        /// the model layout. The trophy check reads the bonusId field, which equals id here because
        /// SetBonusInfo assigns the field before calling.
        /// </summary>
        private bool IsModelBonus(string id)
        {
            GuidebookStorage guidebookStorage = ModelManager.Instance.GuidebookStorage;
            Type targetType = guidebookStorage.WhereIt(id);

            if (targetType == typeof(ActorModel))
                return true;

            if (targetType == typeof(WeaponModel))
                return true;

            LocalDataStorage localDataStorage = ModelManager.Instance.LocalDataStorage;
            if (localDataStorage.GetTrophySkinName(bonusId) != null)
                return true;

            return false;
        }

        private void OnBonusPressed()
        {
            if (string.IsNullOrEmpty(bonusId))
                return;

            GuidebookStorage guidebookStorage = ModelManager.Instance.GuidebookStorage;

            Type targetType = guidebookStorage.WhereIt(bonusId);

            if (targetType == typeof(ActorModel))
            {
                GUIController.Instance.OpenEntityPopup("Popup/InfoPopup/InfoPopupPanel", new GotchaPopupEntityMetaData()
                {
                    Popup = GotchaPopupType.INFO.ToString(),
                    Slot = guidebookStorage.GetInstantSlotModel(bonusId),
                    SoundType = SoundType.NORMAL_POPUP.ToString()
                });
            }

            else if (targetType == typeof(WeaponModel))
            {
                GUIController.Instance.OpenEntityPopup("Popup/InfoPopup/InfoPopupPanel", new GotchaPopupEntityMetaData()
                {
                    Popup = GotchaPopupType.INFO.ToString(),
                    Weapon = guidebookStorage.GetInstantWeaponModel(bonusId),
                    SoundType = SoundType.NORMAL_POPUP.ToString()
                });
            }
                
            else
            {
                // Neither actor nor weapon: a trophy when a trophy skin exists, otherwise a plain
                // item.
                LocalDataStorage localDataStorage = ModelManager.Instance.LocalDataStorage;

                string skinName = localDataStorage.GetTrophySkinName(bonusId);
                string name = string.Empty;
                string description = string.Empty;

                // Trophy text keys are the id plus ".Name" or ".Description"; items add an
                // "Items." prefix, so id X reads "Items.X.Name".
                if (skinName != null)
                {
                    name = 
                        TextManager.Instance[bonusId + ".Name"];

                    description = 
                        TextManager.Instance[bonusId + ".Description"];
                }

                else
                {
                    skinName = localDataStorage.GetSkinNameById(bonusId);

                    name = 
                        TextManager.Instance["Items." + bonusId + ".Name"];

                    description = 
                        TextManager.Instance["Items." + bonusId + ".Description"];
                }

                List<SummaryData> summaryItems = new List<SummaryData>();
                summaryItems.Add(new SummaryData(
                    SummaryIconType.UseTexture, skinName, name, description, ""
                ));

                // OpenOption comes from the serialized field, so each prefab sets how its summary
                // popup opens.
                GUIController.Instance.OpenEntityPopup("Popup/SummaryPopup/SummaryPopup", new SummaryPopupEntityMetaData()
                {
					SummaryItems = summaryItems,
					HideAuraOnly = true,
                    OpenOption = summaryOpenOption
                });
            }
        }
    }
}
