/*
 * Fills one story list row from a StoryModel and reports taps by story id through
 * OnStoryItemPressed, which the list sets each time it binds the row.
 */
using System;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class StoryPopupListItemController : ControllerBase
    {
        public Action<string> OnStoryItemPressed;
        StoryPopupListItemView itemView;
        string storyId;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            itemView = view as StoryPopupListItemView;
        }

        public void SetStoryInfo(StoryModel model)
        {
            storyId = model.Id;
            itemView.SetTitle(model.Title);
            // During a REDUCE_AP fever the shown AP cost is 1 whatever the story's entrance AP;
            // the money fee is unchanged.
            if (FeverManager.Instance.CheckFeverState(FeverType.REDUCE_AP))
            {
                itemView.SetFee(1, model.EntranceMoney);
            }
            else
            {
                itemView.SetFee(model.EntranceAp, model.EntranceMoney);
            }
            itemView.SetUnlock(model.IsUnlocked);

            // The new marker shows only for stories that are unlocked and not yet played.
            if (model.IsUnlocked && !model.IsPlayed)
            {
                itemView.SetNew(true);
            }
            else
            {
                itemView.SetNew(false);
            }

            itemView.SetLimitTagIcon(model.Type);

            DateTime dueDateTime = TimeUtil.UnixTimeStampToDateTime(model.TimeStampDuedate);
            DateTime now = TimeUtil.UnixTimeStampToDateTime(ModelManager.Instance.StoryStorage.CurrentStoryDate);
            // Default stories never show a countdown; other types show the time left from the
            // storage's current story date when the due year is below 2090, and no state
            // otherwise.
            if (model.Type == StoryType.DEFAULT)
            {
                itemView.HideState();
            }
            else if (dueDateTime.Year < 2090)
            {
                itemView.SetState(dueDateTime - now);
            }
            else
            {
                itemView.HideState();
            }
        }

        /// <summary>
        /// Does nothing when no callback is set.
        /// </summary>
        void OnItemPressed()
        {
            if (OnStoryItemPressed != null)
            {
                OnStoryItemPressed(storyId);
            }
        }
    }
}
