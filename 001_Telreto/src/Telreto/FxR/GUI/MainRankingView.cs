/*
 * Frames the ranking screen: the normal and hell tabs, a notice, the player's position marker and
 * a countdown to the end of the current ranking period. Init gives both tabs the badge atlas and
 * subscribes the countdown to period changes from the ranking period and global ranking storages.
 * It then sets the localized texts and fills the countdown once. Which storage drives the
 * countdown is decided by the FocusToGlobalRanking setting at each call. OnDestroy removes both
 * subscriptions.
 */
namespace Telreto.FxR.GUI {
    using Telreto.FxR.Util;
    using System;
    using UnityEngine;

    public class MainRankingView : ViewBase {
        [SerializeField]
        private GameObject scrollBar;
        [SerializeField]
        private GameObject rankingPosition;
        [SerializeField]
        private UILabel2 remainingTime;
        [SerializeField]
        private UILabel2 notice;
        [SerializeField]
        private UITexture myPositon;
        [SerializeField]
        private UIAtlas badgeAtlas;

        [SerializeField]
        private RankingTabParent normalRankingTab;
        [SerializeField]
        private RankingTabParent hellRankingTab;

        public override void Init() {
            base.Init();

            var manager = ModelManager.Instance;
            RankingPeriodStorage rankingPeriod = manager.RankingPeriodStorage;
            GlobalRankingStorage globalRanking = manager.GlobalRankingStorage;
            HellRankingStorage hellRanking = manager.HellRankingStorage;

            // The tabs get their badge scalers here; SetLeagueInfo and SetHellLeagueInfo update no
            // badge until this has run.
            this.normalRankingTab.SetSpriteScaler(this.badgeAtlas);
            this.hellRankingTab.SetSpriteScaler(this.badgeAtlas);

            if (rankingPeriod != null) {
                rankingPeriod.RankingPeriodModelChanged +=
                    this.OnRankingPeriodModelChanged;
            }
            if (globalRanking != null) {
                globalRanking.GlobalRankingPeriodChanged +=
                    this.OnRankingPeriodModelChanged;
            }

            this.SetText();
            this.OnRankingPeriodModelChanged();
            this.rankingPosition.SetActive(true);
        }

        private void SetText() {
            this.normalRankingTab.SetModeTitle(TextManager.Instance["GlobalRanking.MainRanking.ToggleNormal"]);
            this.hellRankingTab.SetModeTitle(TextManager.Instance["GlobalRanking.MainRanking.ToggleHell"]);

            // Each tab's toggle label names the other mode: the normal tab offers hell, and the
            // hell tab offers normal.
            this.normalRankingTab.SetNextToggleLabel(TextManager.Instance["GlobalRanking.MainRanking.ToggleHell"]);
            this.hellRankingTab.SetNextToggleLabel(TextManager.Instance["GlobalRanking.MainRanking.ToggleNormal"]);

            // PrivacyType.Self gets the not-agreed notice; any other privacy type gets the
            // not-played notice.
            if(ModelManager.Instance.UserDataStorage.Privacy_type == UserDataStorage.PrivacyType.Self) {
                this.notice.text = TextManager.Instance["GlobalRanking.MainRanking.NoticeNotAgree"];
            } else {
                this.notice.text = TextManager.Instance["GlobalRanking.MainRanking.NoticeNotPlay"];
            }
        }

        /// <summary>
        /// Converts the chosen storage's RestOfIteration, read as seconds, into a localized
        /// countdown. If the needed storage is null, the label keeps its old text.
        /// </summary>
        public void OnRankingPeriodModelChanged() {
            TimeSpan time;
            if (ModelManager.Instance.SettingStorage.LastOpenedWindow.FocusToGlobalRanking == true) {
                var globalStorage = ModelManager.Instance.GlobalRankingStorage;
                if (globalStorage == null) {
                    return;
                }
                time = TimeSpan.FromSeconds(globalStorage.RestOfIteration);
            } else {
                var hellStorage = ModelManager.Instance.HellRankingStorage;
                if (hellStorage == null) {
                    return;
                }
                time = TimeSpan.FromSeconds(hellStorage.RestOfIteration);
            }

            //  비밀모드일 때는 Learderboard를 -- 처리로 바꿔준다.
            if (ModelManager.Instance.UserDataStorage.Privacy_type == UserDataStorage.PrivacyType.Self &&
                ModelManager.Instance.SettingStorage.LastOpenedWindow.FocusToGlobalRanking == true) {
                remainingTime.text = "--";
                return;
            }

            var textManager = TextManager.Instance;
            string format = string.Empty;

            // The largest non-zero unit picks the format, and all four parts are passed so each
            // format can use the ones it needs. For example, 90061 seconds is 1 day, 1 hour, 1
            // minute and 1 second, so it uses the day format. 3599 seconds is 59 minutes and 59
            // seconds, so it uses the minute format. Zero or a negative time falls through to the
            // seconds format.
            if (time.Days > 0) {
                format = textManager["Main.RemaindingTimeDay"];

            } else if (time.Hours > 0) {
                format = textManager["Main.RemaindingTimeHour"];

            } else if (time.Minutes > 0) {
                format = textManager["Main.RemaindingTimeMin"];
            } else {
                format = textManager["Main.RemaindingTimeSec"];
            }

            string text = string.Format(format, time.Days, time.Hours,
                                        time.Minutes, time.Seconds);

            if (this.remainingTime != null) {
                this.remainingTime.text = text;
            }
        }

        /// <summary>
        /// Unsubscribes the handler Init attached; each storage is checked again because either may
        /// be null by then.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();

            if (ModelManager.Instance != null) {
                if (ModelManager.Instance.RankingPeriodStorage != null) {
                    ModelManager.Instance.RankingPeriodStorage.RankingPeriodModelChanged -=
                        this.OnRankingPeriodModelChanged;
                }
                if (ModelManager.Instance.GlobalRankingStorage != null) {
                    ModelManager.Instance.GlobalRankingStorage.GlobalRankingPeriodChanged -=
                        this.OnRankingPeriodModelChanged;
                }
            }
        }

        /// <summary>
        /// true shows the hell tab with its background and hides the normal tab, and false does the
        /// reverse; the scroll bar is hidden either way.
        /// </summary>
        public void SettingToggle(bool setting) {
            this.scrollBar.SetActive(false);
            this.normalRankingTab.Show(!setting);
            this.normalRankingTab.ShowTabBackground(!setting);
            this.hellRankingTab.Show(setting);
            this.hellRankingTab.ShowTabBackground(setting);
        }

        public void SetPosition(float position) {
            // The marker is reset to its base point before the offset is added, so repeated calls
            // don't accumulate; position 100 puts it at x = -246.
            this.myPositon.transform.localPosition = new Vector3(-346, 0, -2);
            this.myPositon.transform.localPosition += new Vector3(position, 0, 0);
        }


        /// <summary>
        /// true shows the notice and hides both tabs' labels and badges and the position marker;
        /// the tab backgrounds are not touched.
        /// </summary>
        public void SetNotice(bool setting) {
            this.notice.enabled = setting;
            this.normalRankingTab.Show(!setting);
            this.hellRankingTab.Show(!setting);
            this.myPositon.enabled = !setting;
        }

        /// <summary>
        /// Each league setter forwards to one tab: this one to the normal tab, and
        /// SetHellLeagueInfo to the hell tab.
        /// </summary>
        public void SetLeagueInfo(GlobalRankingStorage.LeagueMainGrade leagueGrade, GlobalRankingStorage.LeagueSubgrade leagueSubGrade) {
            this.normalRankingTab.SetLeagueInfo(leagueGrade, leagueSubGrade);
        }

        public void SetHellLeagueInfo(GlobalRankingStorage.LeagueMainGrade leagueGrade, GlobalRankingStorage.LeagueSubgrade leagueSubGrade) {
            this.hellRankingTab.SetLeagueInfo(leagueGrade, leagueSubGrade);
        }
    }
}
