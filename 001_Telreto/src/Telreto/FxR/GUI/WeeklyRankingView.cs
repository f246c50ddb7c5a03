/*
 * Weekly ranking popup that shows the player's rank, play and beat counts, and their points. Init
 * fills the fixed captions from TextManager through the serialized StableLabels group. The Set
 * methods fill the changing values, using localized templates for the counts and points.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class WeeklyRankingView : PopupView
    {
        [SerializeField]
        private UILabel2 tournamentCount;

        [SerializeField]
        private UILabel2 beatCount;

		[SerializeField]
		private UILabel2 tournamentPoint;

		[SerializeField]
		private UILabel2 beatPoint;

		[SerializeField]
		private UILabel2 totalPoint;

        [SerializeField]
        private UILabel2 myRanking;

		/// <summary>
		/// Serializable so its label references can be assigned in the inspector as one nested
		/// group.
		/// </summary>
		[System.Serializable]
		private class StableLabels
		{
			[SerializeField]
			private UILabel2 title;

			[SerializeField]
			private UILabel2 touranmentLabel;

			[SerializeField]
			private UILabel2 myRankingLabel;

			[SerializeField]
			private UILabel2 beatLabel;

			[SerializeField]
			private UILabel2 presentPoint;

			public void SetStableLabels()
			{
				this.title.text = TextManager.Instance["Weekly.StableLabels.Title"];
				this.touranmentLabel.text = TextManager.Instance["Weekly.StableLabels.TouranmentLabel"];
				this.myRankingLabel.text = TextManager.Instance["Weekly.StableLabels.MyRankingLabel"];
				this.beatLabel.text = TextManager.Instance["Weekly.StableLabels.BeatLabel"];
				this.presentPoint.text = TextManager.Instance["Weekly.StableLabels.PresentPoint"];

			}
		}

		[SerializeField]
		private StableLabels stableLabels;

		
        public override void Init()
        {
            base.Init();

			this.stableLabels.SetStableLabels();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetMyRanking(int idx)
        {
            this.myRanking.text = idx.ToString();
        }

		public void SetCount(int playCount, int beatCount)
		{
			// Each template gets the count as its {0} argument. A template without that
			// placeholder shows no number, and one that uses a higher index throws
			// FormatException.
			this.tournamentCount.text = string.Format(TextManager.Instance["Weekly.TournamentCount"],  playCount.ToString());
			this.beatCount.text = string.Format(TextManager.Instance["Weekly.BeatCount"], beatCount.ToString());
		}

        public void SetWeeklyPoint(int playPoint, int beatPoint)
        {
			this.tournamentPoint.text = string.Format(TextManager.Instance["Weekly.TournamentPoint"], playPoint.ToString());
			this.beatPoint.text = string.Format(TextManager.Instance["Weekly.BeatPoint"], beatPoint.ToString());
			// The total is the plain sum with no template, so points 120 and 30 show "150".
			this.totalPoint.text = (playPoint + beatPoint).ToString();
        }

    }
}
