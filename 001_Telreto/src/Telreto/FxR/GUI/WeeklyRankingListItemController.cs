/*
 * Per-row controller for the weekly ranking list. It forwards the user, rank and crown settings
 * from WeeklyRankingListController to its view and stores the row's zero-based index in Count.
 * Init must run first, because it sets the view that each forwarding method uses.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class WeeklyRankingListItemController : ControllerBase
    {
        // ------------------------------------------------------------------------------
        #region variable

        WeeklyRankingListItemView weeklyRankingListItemView;

        /// <summary>
        /// Zero-based list index assigned by the list controller through Count.
        /// </summary>
        private int count = 0;



        // ------------------------------------------------------------------------------
        #endregion
        // ------------------------------------------------------------------------------
        #region properties

        public int Count
        {
            get { return count; }
            set { count = value; }
        }


        // ------------------------------------------------------------------------------
        #endregion
        // ------------------------------------------------------------------------------
        #region methods

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            weeklyRankingListItemView = this.view as WeeklyRankingListItemView;
        }

        /// <summary>
        /// ismine tells the view which row belongs to the player.
        /// </summary>
        public void SetItemInfo(string userId, bool ismine)
        {
            weeklyRankingListItemView.SetItemInfo(userId, ismine);
        }

        /// <summary>
        /// Converts the zero-based list index to a display rank. For example, index 0 shows rank 1.
        /// </summary>
        public void SetRank(int rank)
        {
            weeklyRankingListItemView.SetRankInfo(rank + 1);
        }

        /// <summary>
        /// medalStanding is the zero-based position 0 to 2 used for the top three rows.
        /// </summary>
        public void SetCrown(bool setting, int medalStanding)
        {
            weeklyRankingListItemView.SetCrown(setting, medalStanding);
        }
        /// <summary>
        /// Overload used for rows outside the top three, which the list controller calls with
        /// false.
        /// </summary>
        public void SetCrown(bool setting)
        {
            weeklyRankingListItemView.SetCrown(setting);
        }
        // ------------------------------------------------------------------------------
        #endregion
        // ------------------------------------------------------------------------------
    }
}
