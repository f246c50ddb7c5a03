/*
 * Lists the rewards of the selected story. Init subscribes to StoryStorage.SelectedStoryChanged,
 * and each change copies the story's AllRatioRewardItems into this list and redraws it from the
 * start. While the story is locked, every row is shadowed with the color set through
 * SetShadowColor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class StoryPopupRewardListController : ListControllerBase2
    {
        List<StoryModel.RewardItem> cachedRewardItems;
        UIDraggablePanelForLazy draggablePanelForLazy;

        bool isUnlockedStory;
        /// <summary>
        /// White until StoryPopupController supplies the locked-reward color.
        /// </summary>
        Color shadowColor = Color.white;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            cachedRewardItems = new List<StoryModel.RewardItem>();

            ModelManager.Instance.StoryStorage.SelectedStoryChanged += OnSelectedStory;

            draggablePanelForLazy = GetComponent<UIDraggablePanelForLazy>();
        }
        public void SetShadowColor(Color color)
        {
            shadowColor = color;
        }

        void OnSelectedStory(StoryModel selectedStoryModel)
        {
            // Cleared first so that a null story shows an empty list.
            cachedRewardItems.Clear();
            isUnlockedStory = false;

            if (selectedStoryModel != null)
            {
                cachedRewardItems.AddRange(selectedStoryModel.AllRatioRewardItems);
                isUnlockedStory = selectedStoryModel.IsUnlocked;
            }

            // Refreshes and then resets the scroll, so a new story's rewards start at the
            // beginning.
            UiList.RefreshAll();
            draggablePanelForLazy.ResetPosition();
        }

        protected override void OnDestroy()
        {
            ModelManager.Instance.StoryStorage.SelectedStoryChanged -= OnSelectedStory;
            cachedRewardItems.Clear();
            base.OnDestroy();
        }

        public override int GetListItemCount()
        {
            if (cachedRewardItems != null)
            {
                return cachedRewardItems.Count;
            }
            else
            {
                return 0;
            }
        }
        public override Transform GetListItem(int idx, Transform recycle)
        {
            if(recycle == null)
            {
                recycle = MakeItemToAdd();
            }

            StoryPopupRewardItemController controller = recycle.GetComponent<StoryPopupRewardItemController>();
            // Rows are shadowed whenever the selected story is locked.
            controller.SetReward(cachedRewardItems[idx], !isUnlockedStory, shadowColor);
            return recycle;
        }
    }
}
