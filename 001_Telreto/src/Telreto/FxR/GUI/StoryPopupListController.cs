/*
 * Feeds the story popup's story list from StoryStorage and keeps the centered item and the
 * selected story in step. Init reads StoryModels once. A finished centering, a finished drag and
 * an item tap each map a list index back to a story and select it in StoryStorage, which notifies
 * the other listeners. One frame after Init, the list centers on the stored selection, or on the
 * first default story.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class StoryPopupListController : ListControllerBase2
    {
        List<StoryModel> cachedStoryModels;
        UICenterSystemForLazy centerSystem;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            // Cached at Init; indices from the list and from the center system refer to this list.
            cachedStoryModels = ModelManager.Instance.StoryStorage.StoryModels;

            centerSystem = GetComponent<UICenterSystemForLazy>();
            centerSystem.onFinished += OnCenterFinished;

            UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
            panel.onDragFinished += OnCenterFinished;

            StartCoroutine(SetCenterAfter1Frame());
        }
        void OnCenterFinished()
        {
            // The centered index is used directly as an index into cachedStoryModels, so both must
            // share the same order.
            int currentPanelIndex = centerSystem.CenteredIdx;
            ModelManager.Instance.StoryStorage.SetSelectdStoryModelById(cachedStoryModels[currentPanelIndex].Id);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            centerSystem.onFinished -= OnCenterFinished;

            // The parent panel is looked up again to remove the handler added in Init.
            UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
            panel.onDragFinished -= OnCenterFinished;
        }

        public override int GetListItemCount()
        {
            if (cachedStoryModels != null)
            {
                return cachedStoryModels.Count;
            }
            else
            {
                return 0;
            }
        }
        public override Transform GetListItem(int idx, Transform recycle)
        {
            if (recycle == null)
            {
                // A new item is made only when no recycled one is available; recycled items get
                // their info and press callback overwritten.
                recycle = MakeItemToAdd();
            }

            StoryPopupListItemController storyItemController = recycle.GetComponent<StoryPopupListItemController>();
            storyItemController.SetStoryInfo(cachedStoryModels[idx]);
            // Assigned rather than added, so a recycled item keeps just one callback.
            storyItemController.OnStoryItemPressed = OnClickStoryListItem;

            return recycle;
        }

        void OnClickStoryListItem(string storyId)
        {
            int idx = GetStoryModelIndexById(storyId);

            // Unknown ids give -1 and are ignored.
            if (idx != -1)
            {
                centerSystem.SetCenter(idx);
                ModelManager.Instance.StoryStorage.SetSelectdStoryModelById(cachedStoryModels[idx].Id);
            }
        }
        int GetStoryModelIndexById(string storyId)
        {
            // Linear search that returns the first match's position, or -1.
            int idx = 0;
            foreach (StoryModel st in cachedStoryModels)
            {
                if (st.Id == storyId)
                {
                    return idx;
                }
                idx++;
            }
            return -1;
        }

        IEnumerator SetCenterAfter1Frame()
        {
            // Yielding a value that is not a yield instruction waits one frame before centering.
            yield return 1f;

            if (ModelManager.Instance.StoryStorage.SelectedStoryModel == null)
            {
                // With no selection, centers on the first default story, or on index 0 if there is
                // none.
                int firstNormalIndex
                    = cachedStoryModels.FindIndex(delegate (StoryModel story)
                    {
                        return story.Type == StoryType.DEFAULT;
                    }
                );
                if (firstNormalIndex < 0)
                {
                    firstNormalIndex = 0;
                }

                centerSystem.SetCenter(firstNormalIndex);
                ModelManager.Instance.StoryStorage.SetSelectdStoryModelById(cachedStoryModels[firstNormalIndex].Id);
            }
            else
            {
                string storyId = ModelManager.Instance.StoryStorage.SelectedStoryModel.Id;
                int idx = GetStoryModelIndexById(storyId);

                centerSystem.SetCenter(idx);
                ModelManager.Instance.StoryStorage.SetSelectdStoryModelById(storyId);
            }
        }
    }
}
