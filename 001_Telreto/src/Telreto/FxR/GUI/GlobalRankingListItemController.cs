/*
 * Controls one ranking row by forwarding every setter to its view, which Init caches. Each setter
 * therefore relies on Init having run. Count keeps the row index assigned by the list controller.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GlobalRankingListItemController : ControllerBase
	{
        private GlobalRankingListitemView globalRankingListitemView;
        private int                       count;

        public int Count
        {
            get { return count; }
            set { count = value; }
        }

		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
            
            globalRankingListitemView = view as GlobalRankingListitemView;
		}

        public void SetItemInfo(string userId, long score, bool ismine, string profileUrl)
        {
            globalRankingListitemView.SetItemInfo(userId, score, ismine, profileUrl);
        }

		public void SetRank(int rank)
		{
			// Converts the zero-based list index to a displayed rank, so index 0 shows 1.
			globalRankingListitemView.SetRankInfo (rank + 1);
		}
				
		public void SetCrown(bool setting, int medalStanding)
		{
			globalRankingListitemView.SetCrown (setting, medalStanding);
		}

        public void SetCrown(bool setting)
        {
            globalRankingListitemView.SetCrown(setting);
        }
    }
}
