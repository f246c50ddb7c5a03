/*
 * Fills a popup describing the player's league standing from ModelManager's GlobalRankingStorage
 * and TextManager lookups. Init must run first: it sets the fixed texts and the league line.
 * SetBannerImage and SetMyStat are then called separately to load the banner and to fill the rank
 * and qualification lines, reading the same storage.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GlobalRankingInfoView : PopupView 
	{
		[SerializeField]
		private UILabel2 title;

		[SerializeField]
		private UILabel2 description;

		[SerializeField]
		private UILabel2 leagueInfo;

		[SerializeField]
		private UILabel2 rank;

		[SerializeField]
		private UILabel2 QualificationText;	

		[SerializeField]
		private UILabel2 labelRanking;

		[SerializeField]
		private LazyTexture lazyTexture;

		public GlobalRankingInfoView(){}

		public override void Init()
		{
			base.Init ();

			title.text = TextManager.Instance["GlobalRanking.InfoPopup.Title"];
			description.text = TextManager.Instance["GlobalRanking.InfoPopup.Contents"];
			labelRanking.text = TextManager.Instance["GlobalRanking.InfoPopup.LabelRanking"];

			SetLeagueInfo();

		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		/// <summary>
		/// A url equal to "N" skips the load and leaves whatever texture the LazyTexture already
		/// holds; any other value, empty included, is passed on to SetTexture.
		/// </summary>
		public void SetBannerImage(string url)
		{
			if(url != "N")
			{
				lazyTexture.SetTexture(url);
			}
		}

		private void SetLeagueInfo()
		{
			GlobalRankingStorage globalRankingStorage = ModelManager.Instance.GlobalRankingStorage;

			GlobalRankingStorage.LeagueMainGrade leagueGrade = globalRankingStorage.UserLeagueGrade;

			// Each of the five grades picks its localized name and appends the subgrade enum's
			// text by string concatenation; a grade not listed here leaves leagueInfo untouched.
			switch(leagueGrade)
			{
				case GlobalRankingStorage.LeagueMainGrade.Diamond:
					leagueInfo.text = TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Diamond"] +
						globalRankingStorage.UserLeagueSubgrade;
				break;

				case GlobalRankingStorage.LeagueMainGrade.Platinum:
					leagueInfo.text = TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Platinum"] +
						globalRankingStorage.UserLeagueSubgrade;
				break;

				case GlobalRankingStorage.LeagueMainGrade.Gold:
					leagueInfo.text = TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Gold"] +
						globalRankingStorage.UserLeagueSubgrade;
				break;

				case GlobalRankingStorage.LeagueMainGrade.Silver:
					leagueInfo.text = TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Silver"] +
						globalRankingStorage.UserLeagueSubgrade;
				break;

				case GlobalRankingStorage.LeagueMainGrade.Bronze:
					leagueInfo.text = TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Bronze"] +
						globalRankingStorage.UserLeagueSubgrade;
				break;
			}
		}

		public void SetMyStat(bool checkException, string exceptionType)
		{
			// In the exception case the rank shows "--" and the notice key is built by suffixing
			// exceptionType, so the ranking storage is not read at all.
			if(checkException == true)
			{
				rank.text = "--";
				QualificationText.text = TextManager.Instance["GlobalRanking.MainRanking.Notice" + exceptionType];
			}
			else
			{
				GlobalRankingStorage globalRankingStorage = ModelManager.Instance.GlobalRankingStorage;
				
				int myRank = globalRankingStorage.UserLeagueRanking;
				
				rank.text = myRank.ToString();

				// Diamond subgrade A gets its own text and returns before the promotion arithmetic
				// below.
				if(globalRankingStorage.UserLeagueGrade == GlobalRankingStorage.LeagueMainGrade.Diamond
				&& globalRankingStorage.UserLeagueSubgrade == GlobalRankingStorage.LeagueSubgrade.A)
				{
					QualificationText.text = TextManager.Instance["GlobalRanking.InfoPopup.ConquerorText"];
					return;
				}
				
				if(myRank > 20) // 상위 20등안에 들면 승급 아니면 보상 정보
				{
					// Distance to the top-20 cutoff: rank 25 gives 25 - 20 = 5, passed as the
					// first argument of the localized format string.
					int promotionPoint = myRank - 20;
					QualificationText.text = string.Format(TextManager.Instance["GlobalRanking.InfoPopup.QualificationText"],promotionPoint.ToString());
				}
				else
				{
					QualificationText.text = TextManager.Instance["GlobalRanking.InfoPopup.InPromoteText"];
				}
			}
		}
	}

}
