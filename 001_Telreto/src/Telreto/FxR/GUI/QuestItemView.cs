/*
 * Renders one quest row: its description, type badge, reward icon, progress bar, deadline text and
 * succeed or refresh button. Init must run first, because it builds the reward icon scaler and
 * caches the tween on the done mark, and SetItemInfo and SetMarkTween both use them. SetItemInfo
 * clears the previous reward and animation and sets block and mark state from the quest's
 * activation and success. It then decorates by quest type and hands off to SetButtonEnable, which
 * can override the marks and start the tween, before it fills in the reward. The deadline setters
 * and setProgressBarValue write their own labels and can be called at any time.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class QuestItemView : ViewBase
    {
        [SerializeField] private UILabel2		message;
        [SerializeField] private UILabel2		questDday;			// 퀘스트 처리 기한 표시  
        [SerializeField] private UILabel2		questRewardCount;
        [SerializeField] private UILabel2		questTypeLabel;
        [SerializeField] private UILabel2       progressValue;
    
        /// <summary>
        /// Their Colliders are switched by SetItemInfo to block taps, which is separate from the
        /// SetActive visibility chosen in SetButtonEnable.
        /// </summary>
        [SerializeField] private UnityEngine.GameObject	succeedButton, refreshButton;
        [SerializeField] private UISprite		rewardIcon;
        [SerializeField] private UISprite		checkIcon;
        [SerializeField] private UISprite		questType;
        [SerializeField] private UIAtlas		mainAtlas;

        [SerializeField] private UISlider		progress;
        [SerializeField] private UISprite       buttonSprite;
        [SerializeField] private UnityEngine.GameObject     button;
        /// <summary>
        /// questDoneMark must carry a TelretoTween, because Init fetches it and SetMarkTween drives
        /// it.
        /// </summary>
        [SerializeField] private UnityEngine.GameObject		questDoneMark, questMark;

        [SerializeField] private Color epicLabelColor;
        [SerializeField] private Color EventLabelColor;
        [SerializeField] private Color dailyLabelColor;
        [SerializeField] private Color weeklyLabelColor;

        [SerializeField] private UISprite block;

        /// <summary>
        /// Copied into the colors array in Init, keeping list order.
        /// </summary>
        [SerializeField] private List<Color> questTypeColors;
    
        // Object variables
        private SpriteScaler	presentIcon;
        private SpriteScaler	questCheckIcon;
    
        private Color[] colors;

        private TelretoTween tweenerMark;
        
        public override void Init()
        {
            base.Init();
        
            // presentIcon is the scaler that SetItemInfo sets reward sprites through, by name,
            // from mainAtlas.
            presentIcon = new SpriteScaler(rewardIcon, mainAtlas);
            questCheckIcon = new SpriteScaler(checkIcon, mainAtlas);

            tweenerMark = questDoneMark.GetComponent<TelretoTween>();

            // The copy keeps inspector order, so colors[n] matches questTypeColors[n]; an empty
            // list gives an empty array.
            int i = 0;
            colors = new Color[questTypeColors.Count];

            foreach (var color in questTypeColors)
            {
                colors[i] = color;
                i++;
            }
        }

        /// <summary>
        /// true plays the tween's "Mark" entry; false kills it and resets, so the mark goes back to
        /// its rest pose.
        /// </summary>
        public void SetMarkTween(bool setting)
        {
            if (setting)
            {
                tweenerMark.OnCall("Mark");
            }
            else
            {
                tweenerMark.KillHotweenAndReset();
            }
        }

        /// <summary>
        /// A null container leaves every widget as it was.
        /// </summary>
        public void SetItemInfo(QuestContainer questContainerToUse)
        {
            if (questContainerToUse != null)
            {
                message.text = questContainerToUse.Description;

                bool refreshEnable = true;

                // Clearing the reward and stopping the tween first keeps a reused row from showing
                // the last quest's reward or animation when the new quest has none.
                presentIcon.SetSprite(null);
                questRewardCount.text = string.Empty;

                SetMarkTween(false);

                // Inactive or already succeeded quests get the block overlay and lose both button
                // colliders. Succeeded ones show the done mark, and inactive unfinished ones show
                // the quest mark.
                if (!questContainerToUse.QuestActivated || questContainerToUse.QuestSucceed)
                {
                    block.gameObject.SetActive(true);

                    refreshButton.GetComponent<UnityEngine.Collider>().enabled = false;
                    succeedButton.GetComponent<UnityEngine.Collider>().enabled = false;

                    if (questContainerToUse.QuestSucceed)
                    {
                        questDoneMark.SetActive(true);
                        questMark.SetActive(false);
                    }
                    else
                    {
                        questDoneMark.SetActive(false);
                        questMark.SetActive(true);
                    }
                }
                else
                {
                    block.gameObject.SetActive(false);

                    refreshButton.GetComponent<UnityEngine.Collider>().enabled = true;
                    succeedButton.GetComponent<UnityEngine.Collider>().enabled = true;

                    questDoneMark.SetActive(false);
                    questMark.SetActive(true);
                }

                // Only the Weekly, Monthly and Event branches prefix the message with a localized
                // tag. Event and Unique turn refresh off, and every other type keeps it on. A
                // branch that sets no label text or color leaves what the label already showed.
                if (questContainerToUse.Type == QuestStorage.QuestType.Daily)
                {
                    questType.spriteName = "main_icon_quest";
                }
        
                else if (questContainerToUse.Type == QuestStorage.QuestType.Special)
                {
                    questType.spriteName = "main_icon_quest";
                    questTypeLabel.text = "Special";
                }
        
                else if (questContainerToUse.Type == QuestStorage.QuestType.Weekly)
                {
                    message.text = string.Format("[{0}] {1}", TextManager.Instance["Quest.Prefix.Weekly"], questContainerToUse.Description);
                
                    questType.spriteName = "main_icon_weekly";
                    questTypeLabel.color = weeklyLabelColor;
                }

                else if(questContainerToUse.Type == QuestStorage.QuestType.Monthly)
                {
                    message.text = string.Format("[{0}] {1}", TextManager.Instance["Quest.Prefix.Monthly"], questContainerToUse.Description);

                    questType.spriteName = "main_icon_monthly";
                    refreshEnable = true;
                    questTypeLabel.color = weeklyLabelColor;
                }

                else if (questContainerToUse.Type == QuestStorage.QuestType.Event)
                {
                    message.text = string.Format("[{0}] {1}", TextManager.Instance["Quest.Prefix.Event"], questContainerToUse.Description);

                    questType.spriteName = "main_icon_event";
                    refreshEnable = false;
                    questTypeLabel.color = EventLabelColor;
                }

                else if (questContainerToUse.Type == QuestStorage.QuestType.Unique)
                {
                    questType.spriteName = "main_icon_quest";
                    refreshEnable = false;
                    questTypeLabel.text = TextManager.Instance["Quest.EpicLabel"];
                    questTypeLabel.color = epicLabelColor;
                }

                // This must follow the block step: for completed progress it replaces the marks
                // with the done mark and starts the tween only if the succeed collider was just
                // enabled, that is, for an active quest not yet succeeded.
                SetButtonEnable(questContainerToUse.ProgressCompleted, refreshEnable);
        
                // With null or empty Rewards the icon stays cleared and the count stays blank.
                if (questContainerToUse.Rewards != null)
                {
                    // Several rewards show one generic present icon, centred at x = 0, with the
                    // count hidden.
                    if (questContainerToUse.Rewards.Count > 1)
                    {
                        presentIcon.SetSprite("common_present_fp");
                        questRewardCount.enabled = false;
                        rewardIcon.transform.localPosition = new Vector3(0, 0, 0);
                    }
                    else if(questContainerToUse.Rewards.Count > 0)
                    {
                        questRewardCount.enabled = true;
                        rewardIcon.transform.localPosition = new Vector3(-40, 0, 0);
                        foreach (KeyValuePair<AwardTypeEnum, string> keyValue in questContainerToUse.Rewards)
                        {
                            switch (keyValue.Key)
                            {
                                // Etc and unlisted award types show the generic present centred
                                // and leave the count text blank.
                                case AwardTypeEnum.Etc:
                                    presentIcon.SetSprite("common_present_fp");
                                    rewardIcon.transform.localPosition = new Vector3(0, 0, 0);
                                    break;

                                case AwardTypeEnum.Cash:
                                    // The cash icon name comes from the user's CrystalType instead
                                    // of a fixed sprite.
                                    presentIcon.SetSprite(ModelManager.Instance.UserDataStorage.CrystalType);
                                    questRewardCount.text = keyValue.Value;
                                    break;

                                case AwardTypeEnum.Money:
                                    presentIcon.SetSprite("common_ruby");
                                    questRewardCount.text = keyValue.Value;
                                    break;

                                case AwardTypeEnum.Gotcha_ticket:
                                    presentIcon.SetSprite("common_gotcha_ticket");
                                    questRewardCount.text = keyValue.Value;
                                    break;

                                case AwardTypeEnum.Present_point:
                                    presentIcon.SetSprite("common_present");
                                    questRewardCount.text = keyValue.Value;
                                    break;

                                case AwardTypeEnum.Ap:
                                    presentIcon.SetSprite("common_ap");
                                    questRewardCount.text = keyValue.Value;
                                    break;

                                case AwardTypeEnum.Berserk:
                                    presentIcon.SetSprite("shop_berserk");
                                    questRewardCount.text = keyValue.Value;
                                    break;

                                case AwardTypeEnum.Revival:
                                    presentIcon.SetSprite("shop_resurrection");
                                    questRewardCount.text = keyValue.Value;
                                    break;
                                default:
                                    presentIcon.SetSprite("common_present_fp");
                                    rewardIcon.transform.localPosition = new Vector3(0, 0, 0);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// enable means progress is complete. It shows the succeed button and a full bar, hides
        /// refresh and the type label, and shows the done mark. Otherwise, refresh and the type
        /// label share the spot: an in-progress Event quest (refreshEnable false) hides refresh and
        /// shows the label.
        /// </summary>
        public void SetButtonEnable(bool enable, bool refreshEnable)
        {
            if (enable)
            {
                succeedButton.SetActive(true);
                refreshButton.SetActive(false);
                questTypeLabel.enabled = false;

                // A value of 1 fills the slider and prints "100%".
                setProgressBarValue(1);

                questDoneMark.SetActive(true);
                questMark.SetActive(false);

                // The collider state comes from the last SetItemInfo, so blocked or already
                // succeeded quests show the done mark without the animation.
                if(succeedButton.GetComponent<UnityEngine.Collider>().enabled){
                    SetMarkTween(true);
                }
            }
            else
            {
                succeedButton.SetActive(false);
                refreshButton.SetActive(refreshEnable);
                questTypeLabel.enabled = !refreshEnable;
            }
        }

        /// <summary>
        /// dd is placed at {0} of the localized Quest.DaySetDays template.
        /// </summary>
        public void SetDateDayType(string dd)
        {
            string questDueDateString = string.Format(TextManager.Instance["Quest.DaySetDays"], dd);
            questDday.text = questDueDateString;
        }

        // 00시 00분 까지 수령해주세요.
        public void SetDateType(string hh, string mm)
        {
            // hh fills {0} and mm fills {1} of the template.
            string questDueDateString = string.Format(TextManager.Instance["Quest.DaySet"],
                hh, mm);
		
            questDday.text = questDueDateString;
        }

        public void SetDateMinuteType(string mm)
        {
            // mm fills {0} of the template.
            string questDueDateString = string.Format(TextManager.Instance["Quest.DaySetMinute"],
                mm);

            questDday.text = questDueDateString;
        }

        // 00초 까지 수령해주세요.
        public void SetDateTypeSecond(string ss)
        {
            string questDueDateString = string.Format(TextManager.Instance["Quest.DaySetSecond"],
                ss);
		
            questDday.text = questDueDateString;
        }

        /// <summary>
        /// Takes a fraction from 0 to 1. The slider gets it as is, and the label floors the
        /// percentage: 0.456 gives 45.6, floored to 45, shown as "45%". The parameter hides the
        /// field, so the label is reached through this.
        /// </summary>
        public void setProgressBarValue(float progressValue)
        {
            progress.sliderValue = progressValue;
            this.progressValue.text = Mathf.Floor(progressValue * 100).ToString() + "%";
        }

        private string addStringColor(string colorTargetString, Color[] stirngForColor)
        {
            return StringUtil.Coloring(colorTargetString, stirngForColor);
        }
    }
}
