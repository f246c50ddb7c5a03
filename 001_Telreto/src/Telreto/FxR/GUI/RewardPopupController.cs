/*
 * Fills the daily reward popup from DailyRewardStorage: past and current days lose their amount
 * labels, later days show their default award, and today's award drives the big sprite, the labels
 * and two analytics events. Init must cast the view before SetDefaultView runs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI {
	public class RewardPopupController : PopupController {
		
		[SerializeField]
		private List<RewardDayController> dayController;
		
		
		private RewardPopupView rewardPopupView;
		
		public override void Init (EntityMetaData metadata)
		{
			base.Init (metadata);
			rewardPopupView = this.view as RewardPopupView;
			SetDefaultView();
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}
		
		/// <summary>
		/// 다른 데일리 리워드를 표시할 디폴트 이미지를 정한다.
		/// </summary>
		private void SetDefaultView() {
			DailyRewardStorage dailyStorage = ModelManager.Instance.DailyRewardStorage;
			if (dailyStorage != null) {
				bool beginner = dailyStorage.IsBeginnerReward;

				// Keys are day numbers and key - 1 is the view slot; with Progress 3 and days 1 to
				// 7, slots 0 to 2 hide amounts and slots 3 to 6 show defaults.
				foreach (int key in dailyStorage.DailyAwards.Keys) {
					if (key > dailyStorage.Progress) {
						rewardPopupView.SetDefaultAwards(key - 1, 
								dailyStorage.DailyAwards[key].awardType, dailyStorage.DailyAwards[key].amount);
					} else
						rewardPopupView.SetAmountEnable(key - 1, false);
				}

				// Progress must be a key of DailyAwards; the dictionary indexer throws otherwise.
				DailyRewardStorage.DailyAward todayReward = dailyStorage.DailyAwards[dailyStorage.Progress];
				
				// The raw event records the exact amount, the second event the same amount through
				// StatisticsInfoHelper's ranged set.
				StatisticsManager.Instance.LogEventWithParameters("raw_daily_reward", new Dictionary<string, string>() { 
					{
						"received_" + todayReward.awardType.ToString().ToLower(),
						todayReward.amount.ToString()
					}
				});
				
				StatisticsManager.Instance.LogEventWithParameters("daily_reward",
				                                                  StatisticsInfoHelper.DictionaryFactory(
						StatisticsInfoHelper.GetRangedSet("received_" + todayReward.awardType.ToString().ToLower(), todayReward.amount)));

				// The chosen text is formatted with Progress as its first argument.
				string progressText = beginner ? TextManager.Instance["BeginnerReward.SerializeDay"] : TextManager.Instance["DailyReward.SerializeDay"];
				
				rewardPopupView.SetBeginner(beginner);
				rewardPopupView.SetProgress(dailyStorage.Progress);
				rewardPopupView.SetBigSprite(todayReward.awardType);
				rewardPopupView.SetConditionLabel(string.Format(progressText, dailyStorage.Progress));
				rewardPopupView.SetAwardLabel(string.Format(TextManager.Instance["DailyReward.RewardPhrase"],
				                                            EnumToText.AwardTypeToString(todayReward.awardType),
				                                            todayReward.amount));
			}

		}
		
		private void OnRewardOkayPressed() {
			OnOkayPressed();
		}
	}
}
