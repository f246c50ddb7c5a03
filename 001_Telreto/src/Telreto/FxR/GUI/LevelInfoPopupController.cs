/*
 * Fills the level info popup from LevelInfoPopupEntityMetaData: nickname, rankings, scores, level,
 * experience, leader skin, reward items and boost slots. The hell-mode score rows appear only when
 * hell mode is open in AdventureLevelStorage. The grade badge shows whichever of the normal and
 * hell leagues ranks higher, and pressing the level plate opens a summary popup describing both
 * game modes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class LevelInfoPopupController : PopupController
	{
		//--------------------------- public member variables ------------------------//
		
		//-------------------------- private member variables ------------------------//
		protected LevelInfoPopupView levelInfoPopupView;

		/// <summary>
		/// Boost slot controllers assigned in the scene, matched to the metadata's boost items by
		/// position.
		/// </summary>
		[SerializeField]
		private List<LevelBoostItemController> boostItems;
		/// <summary>
		/// Passed unchanged to the summary popup opened from the level plate.
		/// </summary>
		[SerializeField] SummaryOpenOption summaryOpenOption;

		//--------------------------------- MonoBehaviour Functions ------------------------//		
		public LevelInfoPopupController() {}
		
		public override void Init(EntityMetaData metaData) 
		{
			base.Init(metaData);

			levelInfoPopupView = view as LevelInfoPopupView;
			
			if(metaData == null) return;
			LevelInfoPopupEntityMetaData levelInfoMetaData = metaData as LevelInfoPopupEntityMetaData;
			if(levelInfoMetaData != null) 
			{
				levelInfoPopupView.SetNickname(levelInfoMetaData.NickName);
				SetBetterGradeIcon(levelInfoMetaData);
				levelInfoPopupView.SetGlobalRanking(levelInfoMetaData.GlobalRanking);
				levelInfoPopupView.SetScore(levelInfoMetaData.WeeklyScore);
				levelInfoPopupView.SetLevel(levelInfoMetaData.AdventureLevel);
				levelInfoPopupView.SetExpRatio(levelInfoMetaData.CurExpRatio);
				levelInfoPopupView.SetLeaderSkin(levelInfoMetaData.LeaderSkinName);
				levelInfoPopupView.SetNormalScoreInfo(levelInfoMetaData.GlobalRankingMainGrade,
					levelInfoMetaData.GlobalRankingSubGrade,
					levelInfoMetaData.GlobalRanking,
					levelInfoMetaData.WeeklyScore);
				// Read once here; SetBetterGradeIcon and OnLevelPlatePressed each read the same
				// flag again.
				bool hellOpend = ModelManager.Instance.AdventureLevelStorage.CurHellModeOpen;
				levelInfoPopupView.SetEnableHellScoreInfo(hellOpend);
				if(hellOpend) {
					levelInfoPopupView.SetHellModeScoreInfo(
						levelInfoMetaData.HellRankingMainGrade,
						levelInfoMetaData.HellRankingSubGrade,
						levelInfoMetaData.HellRanking,
						levelInfoMetaData.HellWeeklyScore);
				}

				// Each reward entry is a Hashtable with a string skin_name and a boxed int amount.
				// The index is the entry's position in the list, so the view's reward slots fill
				// in order.
				int rewardIndex = 0;
				foreach(object reward in levelInfoMetaData.RewardItems)
				{
					Hashtable item = reward as Hashtable;
					string skinName = item["skin_name"] as string;
					int amount = (int)item["amount"];
					
					levelInfoPopupView.SetRewardItemInfo(rewardIndex, skinName, amount);
					rewardIndex++;
				}
				
				int i = 0;
				foreach(LevelBoostItemEntityMetaData boostItem in levelInfoMetaData.BoostItems)
				{
					// Every slot that has a boost item first gets the locked message, then its
					// Init sets the lock state from the item: an empty title keeps it locked, a
					// title shows the boost. Items beyond the slot count are skipped, and slots
					// beyond the item count are left untouched.
					if(i < boostItems.Count && boostItems[i] != null)
					{
						boostItems[i].ShowLockWidthMessage(
							TextManager.Instance["AdventureLevel.BoostItem.LockedMessage"], 
							true
						);
					}

					if(i < boostItems.Count && boostItems[i] != null)
					{
						boostItems[i].Init(boostItem);
					}
					i++;
				}
			}
		}

		/// <summary>
		/// Picks the higher league for the grade badge. Each league's weight is its main grade's
		/// enum value plus its sub grade's enum value. Ties go to the normal league, and a locked
		/// hell mode forces the hell weight to 0. Example: a normal weight of 3 against a hell
		/// weight of 5 shows the hell grades, but with hell locked the hell weight becomes 0 and
		/// the normal grades show.
		/// </summary>
		private void SetBetterGradeIcon(LevelInfoPopupEntityMetaData metaData)
		{
			// string metadata에 저장된 문자열을 각각 enum으로 변환. string == enum 일 경우, "Gold == LeagueMainGrade.Gold" 와 같이 적용됨.
			GlobalRankingStorage.LeagueMainGrade normalMainGrade = EnumParser.Parse(metaData.GlobalRankingMainGrade, GlobalRankingStorage.LeagueMainGrade.Bronze);
			GlobalRankingStorage.LeagueSubgrade normalSubGrade = EnumParser.Parse( metaData.GlobalRankingSubGrade, GlobalRankingStorage.LeagueSubgrade.C);
			GlobalRankingStorage.LeagueMainGrade hellMainGrade = EnumParser.Parse(metaData.HellRankingMainGrade, GlobalRankingStorage.LeagueMainGrade.Bronze);
			GlobalRankingStorage.LeagueSubgrade hellSubGrade = EnumParser.Parse(metaData.HellRankingSubGrade, GlobalRankingStorage.LeagueSubgrade.C);

			// 더 높은 리그 결과를 위한 연산
			int normalGradeWeight = (int)normalMainGrade + (int)normalSubGrade;
			int hellGradeWeight = (int)hellMainGrade + (int)hellSubGrade;

			// 헬 모드 잠겨있다면,
			if(!ModelManager.Instance.AdventureLevelStorage.CurHellModeOpen)
			{
				hellGradeWeight = 0;
			}

			// 세팅
			if(normalGradeWeight >= hellGradeWeight)
			{
				levelInfoPopupView.SetGradeInfo(metaData.GlobalRankingMainGrade,
					metaData.GlobalRankingSubGrade);
			}
			else
			{
				levelInfoPopupView.SetGradeInfo(metaData.HellRankingMainGrade,
					metaData.HellRankingSubGrade);
			}
		}

		//---------------------------------- Event Listeners ------------------------------//
		public void OnLevelPlatePressed()
		{
			List<SummaryData> summaryList = new List<SummaryData>();

			SummaryData summaryNormal = new SummaryData(
				SummaryIconType.UseTexture,
				"icon_tresure",
				TextManager.Instance["GameMode.Normal.Name"],
				TextManager.Instance["GameMode.Normal.Summary"],
				TextManager.Instance["GameMode.Normal.Recommend"]
			);

			SummaryData summaryHell = new SummaryData(
				SummaryIconType.UseTexture,
				"icon_hell",
				TextManager.Instance["GameMode.Hell.Name"],
				TextManager.Instance["GameMode.Hell.Summary"],
				TextManager.Instance["GameMode.Hell.Recommend"]
			);

			// Both modes are always listed; a locked hell mode is only drawn semitransparent.
			if(!ModelManager.Instance.AdventureLevelStorage.CurHellModeOpen)
			{
				summaryHell.SetSemitransparent(true);
			}

			summaryList.Add(summaryNormal);
			summaryList.Add(summaryHell);

			GUIController.Instance.OpenEntityPopup (
				"Popup/SummaryPopup/SummaryPopup",
				new SummaryPopupEntityMetaData
				{
					SummaryItems = summaryList,
					HideAuraOnly = true,
					OpenOption = summaryOpenOption
				}
			);
		}
	}
}
