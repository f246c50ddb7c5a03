/*
 * Controls the weekly ranking popup. Init keeps an optional "okay_action" callback and pushes the
 * stored weekly play and beat points to the view. WeeklyRankingListController calls SetMyRanking
 * and SetCount as it builds the list. Closing the popup clears the shared weekly info in
 * FriendsStorage and then runs the callback.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class WeeklyRankingController : PopupController
    {
        // ------------------------------------------------------------------------------
        #region variables
        // ------------------------------------------------------------------------------

        private WeeklyRankingView weeklyRankingView;

        /// <summary>
        /// Stays null unless the metadata holds an Action under "okay_action". A value of another
        /// type also leaves it null.
        /// </summary>
        private System.Action FromMainController = null;
        // ------------------------------------------------------------------------------
        #endregion
        // ------------------------------------------------------------------------------
        #region methods
        // ------------------------------------------------------------------------------

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            weeklyRankingView = this.view as WeeklyRankingView;

            if (metaData["okay_action"] != null)
            {
                FromMainController = metaData["okay_action"] as System.Action;
            }
			setPointInfo();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }


        /// <summary>
        /// The popup closes first, the shared weekly info is cleared next, and the callback runs
        /// last, so the callback sees UseWeeklyInfo as null.
        /// </summary>
        public void OnCloseButton()
        {
            GUIController.Instance.CloseEntityPopupExceptTooltip();

                ModelManager.Instance.FriendsStorage.UseWeeklyInfo = null;
            
            if (FromMainController != null)
            {
                FromMainController();
            }
        }

        /// <summary>
        /// Forwarded from the list controller with a one-based position.
        /// </summary>
        public void SetMyRanking(int idx)
        {
            weeklyRankingView.SetMyRanking(idx);
        }

        /// <summary>
        /// Forwarded from the list controller after each rebuild.
        /// </summary>
        public void SetCount(int playCount, int beatCount)
        {
            weeklyRankingView.SetCount(playCount, beatCount);
        }

		/// <summary>
		/// With no weekly info, the view is not updated and keeps whatever it showed before.
		/// </summary>
		private void setPointInfo()
		{
			int playCount = 0;
			int beatCount = 0;
			FriendsStorage.WeeklyInfo weeklyinfo = ModelManager.Instance.FriendsStorage.UseWeeklyInfo;
			if (weeklyinfo != null)
			{
				playCount = weeklyinfo.play_point;
				beatCount = weeklyinfo.beat_point;
				weeklyRankingView.SetWeeklyPoint(playCount, beatCount);
			}
		}
		

        // ------------------------------------------------------------------------------
        #endregion
        // ------------------------------------------------------------------------------
    }
}
