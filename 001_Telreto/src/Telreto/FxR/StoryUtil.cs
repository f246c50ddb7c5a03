/*
 * Maps a story type to its localized label through TextManager, giving an empty string for the
 * default type and for any value the switch does not list.
 */
using UnityEngine;

namespace Telreto.FxR
{
    public class StoryUtil
    {
        public static string GetStoryTypeString(StoryType type)
        {
            switch (type)
            {
                // The default type gets no label text.
                case StoryType.DEFAULT: return string.Empty;
                case StoryType.EVENT: return TextManager.Instance["Story.LimitedStory"];
                case StoryType.SPECIAL: return TextManager.Instance["Story.SpecialStory"];
                case StoryType.WEEKLY: return TextManager.Instance["Story.WeeklyStory"];
                case StoryType.MONTHLY: return TextManager.Instance["Story.MonthlyStory"];
                case StoryType.COLLABO: return TextManager.Instance["Story.CollaboStory"];
                default: break;
            }

            return string.Empty;
        }
    }
}
