/*
 * Shows one story reward icon with its amount and opens a summary popup for it on press. The
 * three-argument SetReward marks rewards as shadowed, which shows the amount as 0 and disables the
 * press.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class StoryPopupRewardItemController : ControllerBase
    {
        StoryPopupRewardItemView itemView;

        StoryModel.RewardItem rewardItem;
        bool isShadowedItem;

        /// <summary>
        /// Placement options for the summary popup, set in the inspector.
        /// </summary>
        [SerializeField] SummaryOpenOption summaryOpenOption;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            itemView = view as StoryPopupRewardItemView;
        }

        public void SetReward(StoryModel.RewardItem item)
        {
            itemView.SetRewardTexture(item.SkinName);
            itemView.SetAmount(item.Amount);
            rewardItem = item;
        }

        public void OnRewardItemPressed()
        {
            // Presses before any reward is set, or on shadowed rewards, do nothing.
            if (rewardItem == null)
            {
                return;
            }

            if (isShadowedItem)
            {
                return;
            }

            List<SummaryData> dataSet = new List<SummaryData>();
            // A single summary entry built from the reward's texture name, name and description.
            dataSet.Add(new SummaryData(SummaryIconType.UseTexture, rewardItem.SkinName, rewardItem.Name, rewardItem.Description));

            GUIController.Instance.OpenEntityPopup("Popup/SummaryPopup/SummaryPopup",
                new SummaryPopupEntityMetaData() {
                    SummaryItems = dataSet,
                    HideAuraOnly = true,
                    OpenOption = summaryOpenOption,
                }
            );
        }

        public void SetReward(StoryModel.RewardItem item, bool setShadow, Color shadowColor)
        {
            // Stored first so the press check matches the shown state.
            isShadowedItem = setShadow;

            SetReward(item);
            itemView.SetShadow(setShadow, shadowColor);
            // Shadowed rewards display amount 0, overwriting the amount SetReward just set.
            if (setShadow)
            {
                itemView.SetAmount(0);
            }
        }
    }
}
