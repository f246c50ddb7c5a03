/*
 * Shows a ranking result popup in one of two modes taken from the "game_mode" entry: 0 for the
 * global league and 1 for the hell league. Any other value sets up neither mode. Init shows the
 * previous league and how it changed against the current one, fills the title and reward info,
 * starts the ranking list, then removes the pending reward from the matching storage. Closing
 * removes the reward again and, after closing the popup, runs the optional "okay_action" callback.
 */
using Telreto.FxR.Common;
using UnityEngine;

using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class GlobalRankingController : PopupController
    {
        private GlobalRankingView globalRankingView;
        
        [SerializeField] private GlobalRankingListController rankingListController;
        private System.Action FromMainController;
        /// <summary>
        /// Read with a (long) unboxing cast, so the "game_mode" entry must hold a long; a boxed int
        /// there throws InvalidCastException.
        /// </summary>
        private long currentMode;
        
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            globalRankingView = view as GlobalRankingView;
            if (metaData["okay_action"] != null)
            {
                FromMainController = metaData["okay_action"] as System.Action;
            }

            currentMode = 0;
            if (metaData["game_mode"] != null)
            {
                currentMode = (long)metaData["game_mode"];
            }
            

            
            if (currentMode == 0)
            {
                // Reads GlobalRankingReward, so it has to run before the removal further down.
                InMyleagueInfo();
                globalRankingView.ShowGlobalRankingTitle();
                globalRankingView.SetGlobalRewardInfo();
                rankingListController.GlobalRankingInit();
                
            }
            else if (currentMode == 1)
            {
                InMyHellLeagueInfo();
                globalRankingView.ShowHellRankingTitle();
                globalRankingView.SetHellRewardInfo();                
                rankingListController.HellRankingInit();
            }
            
            
            // The pending reward is removed as soon as the popup has read it; OnCloseButton
            // repeats the same removal.
            if (currentMode == 0)
            {
                ModelManager.Instance.GlobalRankingStorage.RemoveGlobalRankingReward();
            }
            else if (currentMode == 1)
            {
                ModelManager.Instance.HellRankingStorage.RemoveHellRankingReward();
            }

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void OnCloseButton()
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            if (currentMode == 0)
            {
                ModelManager.Instance.GlobalRankingStorage.RemoveGlobalRankingReward();
            }
            else if (currentMode == 1)
            {
                ModelManager.Instance.HellRankingStorage.RemoveHellRankingReward();
            }
            
            // The callback runs after the popup has closed and after the reward removal.
            if (FromMainController != null)
            {
                FromMainController();
            }
        }
        
        public void SetMyRanking(int idx)
        {
            globalRankingView.SetMyRanking(idx);
        }
        
        
        private void InMyleagueInfo()
        {
            // With no pending reward, the method returns before any league label or change banner
            // is set.
            if (ModelManager.Instance.GlobalRankingStorage.GlobalRankingReward == null)
            {
                return;
            }
            
            // The old league comes from the reward, while CheckPromoteGlobalRanking reads the
            // current one from the storage itself.
            GlobalRankingStorage.LeagueMainGrade leagueGrade    = ModelManager.Instance.GlobalRankingStorage.GlobalRankingReward.OldLeagueGrade;
            GlobalRankingStorage.LeagueSubgrade  leagueSubgrade = ModelManager.Instance.GlobalRankingStorage.GlobalRankingReward.OldLeagueSubGrade;

            CheckPromoteGlobalRanking(leagueGrade, leagueSubgrade);
            globalRankingView.SetMyLeagueLabel(leagueGrade.ToString(), leagueSubgrade.ToString());
            
        }
        private void InMyHellLeagueInfo()
        {
            if (ModelManager.Instance.HellRankingStorage.HellRankingReward == null)
            {
                return;
            }
            GlobalRankingStorage.LeagueMainGrade leagueGrade    = ModelManager.Instance.HellRankingStorage.HellRankingReward.OldLeagueGrade;
            GlobalRankingStorage.LeagueSubgrade  leagueSubgrade = ModelManager.Instance.HellRankingStorage.HellRankingReward.OldLeagueSubGrade;
                        
            CheckPromoteHellRanking(leagueGrade, leagueSubgrade);
            globalRankingView.SetMyLeagueLabel(leagueGrade.ToString(), leagueSubgrade.ToString());
            
        }

        /// <summary>
        /// Each grade and subgrade pair is collapsed into the sum of their enum values, and the
        /// sign of the gap picks the outcome: 2 with "Promote", 0 with "Demote", or 1 with
        /// "Maintain". A Diamond A league that stays the same uses "MaintainTopLeague". For
        /// example, a previous sum of 5 and a current sum of 7 give a gap of 2, so the result is 2,
        /// "Promote". The sums order leagues only as far as the enum values are laid out to allow
        /// it.
        /// </summary>
        private void CheckPromoteGlobalRanking(GlobalRankingStorage.LeagueMainGrade prevLeagueGrade,
                                               GlobalRankingStorage.LeagueSubgrade prevLeagueSubgrade)
        {
            GlobalRankingStorage.LeagueMainGrade leagueGrade    = ModelManager.Instance.GlobalRankingStorage.UserLeagueGrade;
            GlobalRankingStorage.LeagueSubgrade  leagueSubgrade = ModelManager.Instance.GlobalRankingStorage.UserLeagueSubgrade;
            
            int prevLeagueSetInt    = (int) prevLeagueGrade + (int)prevLeagueSubgrade;
            int leagueSetInt        = (int) leagueGrade + (int)leagueSubgrade;
            int leagueChangeResult  = 0;
            int leagueGap           = leagueSetInt - prevLeagueSetInt;
            
            if (leagueGap > 0)
            {
                leagueChangeResult = 2;
                globalRankingView.LeagueChange(leagueChangeResult, "Promote" );
            }
            else if (leagueGap < 0)
            {
                leagueChangeResult = 0;
                globalRankingView.LeagueChange(leagueChangeResult, "Demote" );
            }
            else
            {
                leagueChangeResult = 1;
                if (leagueGrade == GlobalRankingStorage.LeagueMainGrade.Diamond &&
                    leagueSubgrade == GlobalRankingStorage.LeagueSubgrade.A)
                {
                    globalRankingView.LeagueChange(leagueChangeResult, "MaintainTopLeague");
                }
                else{
                    globalRankingView.LeagueChange(leagueChangeResult, "Maintain");
                }
            }
            globalRankingView.SetAllLeaguInfo(leagueChangeResult, prevLeagueGrade.ToString(), prevLeagueSubgrade.ToString(), leagueGrade.ToString(), leagueSubgrade.ToString());
        }
        /// <summary>
        /// Same comparison as the global one, but the current league comes from HellRankingStorage;
        /// both use the GlobalRankingStorage enum types.
        /// </summary>
        private void CheckPromoteHellRanking(GlobalRankingStorage.LeagueMainGrade prevLeagueGrade,
                                             GlobalRankingStorage.LeagueSubgrade prevLeagueSubgrade)
        {

            GlobalRankingStorage.LeagueMainGrade leagueGrade    = ModelManager.Instance.HellRankingStorage.UserLeagueGrade;
            GlobalRankingStorage.LeagueSubgrade  leagueSubgrade = ModelManager.Instance.HellRankingStorage.UserLeagueSubgrade;
            
            int prevLeagueSetInt    = (int) prevLeagueGrade + (int)prevLeagueSubgrade;
            int leagueSetInt        = (int) leagueGrade + (int)leagueSubgrade;
            int leagueChangeResult  = 0;
            int leagueGap           = leagueSetInt - prevLeagueSetInt;
            
            
            if (leagueGap > 0)
            {
                leagueChangeResult = 2;
                globalRankingView.LeagueChange(leagueChangeResult, "Promote" );
            }
            else if (leagueGap < 0)
            {
                leagueChangeResult = 0;
                globalRankingView.LeagueChange(leagueChangeResult, "Demote" );
            }
            else
            {
                leagueChangeResult = 1;
                if (leagueGrade == GlobalRankingStorage.LeagueMainGrade.Diamond &&
                    leagueSubgrade == GlobalRankingStorage.LeagueSubgrade.A)
                {
                    globalRankingView.LeagueChange(leagueChangeResult, "MaintainTopLeague");
                }
                else{
                    globalRankingView.LeagueChange(leagueChangeResult, "Maintain");
                }
            }

            globalRankingView.SetAllLeaguInfo(leagueChangeResult, prevLeagueGrade.ToString(), prevLeagueSubgrade.ToString(), leagueGrade.ToString(), leagueSubgrade.ToString());

        }
    }
}
