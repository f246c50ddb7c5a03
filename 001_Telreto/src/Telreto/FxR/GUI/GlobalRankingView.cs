/*
 * Drives the ranking result popup shared by the global and hell rankings: it shows the player's
 * rank and league, which league-change panel applies, the before and after badges, and the reward.
 * Init must run before the other methods, since it builds the SpriteScaler wrappers used for the
 * reward icon and every LeagueInfo badge, and it hides all league panels, the arrow and the
 * maintain label. A caller then picks a title, fills rank and league, calls LeagueChange and
 * SetAllLeaguInfo with the same index, and sets the reward from one of the two storages.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class GlobalRankingView : PopupView 
	{
		[SerializeField]
		private UILabel2 rewardCount;

		[SerializeField]
		private UILabel2 myRanking;

		[SerializeField]
		private UILabel2 myLeagueInfo;

		[SerializeField]
		private UILabel2 mainTainLabel;

		[SerializeField]
		private UISprite spriteIcon;

		[SerializeField]
		private UIAtlas mainAtlas;

		[SerializeField]
		private UISprite arrow;

		[SerializeField]
		private UILabel2 badgeInfo;

		[SerializeField]
		private GameObject particleMaintain;

		[SerializeField]
		private StableLabels stableLabels;

		/// <summary>
		/// Inspector-ordered panels, one per kind of league change; index 1 is the case
		/// LeagueChange and SetAllLeaguInfo treat as staying in the same league.
		/// </summary>
		[SerializeField]
		private List<LeagueInfo> leagueInfoList;

		[SerializeField]
		private GameObject globalTitle;

		[SerializeField]
		private GameObject hellTitle;

		SpriteScaler rewardIcon;

		public override void Init()
		{
			base.Init ();

			rewardIcon = new SpriteScaler(spriteIcon, mainAtlas);

			stableLabels.SetStableLabels();

			foreach(LeagueInfo leageInfo in leagueInfoList)
			{
				leageInfo.SetSpiteScaler();
				leageInfo.SetObject(false);
			}

			arrow.enabled = false;
			mainTainLabel.enabled = false;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		//나의 순위 세팅
		public void SetMyRanking(int idx)
		{
			myRanking.text = idx.ToString();	
		}

		//나의 리그 표시
		public void SetMyLeagueLabel(string mainLeague, string subLeague)
		{
			// mainLeague completes the localization key and subLeague is appended as is, e.g.
			// "Gold" and "A" give the localized Gold name followed by "A".
			myLeagueInfo.text = TextManager.Instance["GlobalRanking.MainRanking.LeaguName." + mainLeague] + subLeague;	
		}

		public void ShowGlobalRankingTitle()
		{
			if(globalTitle != null)
			{
				globalTitle.SetActive(true);
			}

			if(hellTitle != null)
			{
				hellTitle.SetActive(false);
			}
		}

		public void ShowHellRankingTitle()
		{
			if(globalTitle != null)
			{
				globalTitle.SetActive(false);
			}

			if(hellTitle != null)
			{
				hellTitle.SetActive(true);
			}
		}

		public void LeagueChange(int index, string changeGrade)
		{
			// The arrow appears for every panel except index 1.
			if(index != 1)
			{
				arrow.enabled = true;
			}

			badgeInfo.text = TextManager.Instance["GlobalRanking.GlobalRankingPopup." + changeGrade];

			leagueInfoList[index].SetObject(true);

			// The particle effect plays for every outcome other than keeping the top league.
			if(changeGrade == "MaintainTopLeague")
			{
				particleMaintain.SetActive(false);
			}
			else
			{
				particleMaintain.SetActive(true);
			}
		}

		public void SetAllLeaguInfo(int index, string prevLeagueInfo, string prevSubLeagueInfo, string currentLeagueInfo, string currentSubLeagueInfo)
		{
			string prevBadgeInfo = TextManager.Instance["GlobalRanking.MainRanking.LeaguName." + prevLeagueInfo] + prevSubLeagueInfo;
			string currentBadgeInfo = TextManager.Instance["GlobalRanking.MainRanking.LeaguName." + currentLeagueInfo] + currentSubLeagueInfo;

			// Sprite names are built from the lowercased league parts, e.g. "Gold" and "A" give
			// "badge_gold_a".
			string prevBadgeInfoSpriteTemp = "badge_" + prevLeagueInfo.ToLower() + "_" + prevSubLeagueInfo.ToLower();
			string currentBadgeInfoSpriteTemp = "badge_" + currentLeagueInfo.ToLower() + "_" + currentSubLeagueInfo.ToLower();


			// Index 1 shows only the current badge: SetMaintainForm hides the previous label,
			// previous badge and current label, and the text goes to the shared maintain label
			// instead.
			if(index == 1)
			{
				leagueInfoList[index].SetLeagueBadge(false, currentBadgeInfoSpriteTemp);
				leagueInfoList[index].SetMaintainForm(false);

				mainTainLabel.enabled = true;
				mainTainLabel.text = currentBadgeInfo;
			}
			else
			{
				// Other panels get both the previous and current label and badge; true selects the
				// previous slot, false the current one.
				leagueInfoList[index].SetLeagueLabel(true, prevBadgeInfo);
				leagueInfoList[index].SetLeagueLabel(false, currentBadgeInfo);

				leagueInfoList[index].SetLeagueBadge(true, prevBadgeInfoSpriteTemp);
				leagueInfoList[index].SetLeagueBadge(false, currentBadgeInfoSpriteTemp);
			}
		}

		private void RewardInfo(GlobalRankingStorage.WeeklyGlobalRankingReward rankingReward)
		{
			if(rankingReward == null)
			{
				return;
			}

			var rewards = rankingReward.Rewards;

			if(rewards == null)
			{
				return;
			}

			// Every pair writes to the same icon and count label, so after the loop they show the
			// last pair the dictionary yields; Money and Gotcha_ticket have fixed sprites, Cash
			// takes its sprite name from the user's CrystalType, and any other type uses the
			// generic present sprite.
			foreach(var pair in rewards)
			{
				switch(pair.Key)
				{
					case AwardTypeEnum.Money:
					rewardIcon.SetSprite("common_ruby");
					break;
		
					case AwardTypeEnum.Cash:
					rewardIcon.SetSprite(ModelManager.Instance.UserDataStorage.CrystalType);
					break;
					
					case AwardTypeEnum.Gotcha_ticket:
					rewardIcon.SetSprite("common_gotcha_ticket");
					break;

					default:
					rewardIcon.SetSprite("common_present");
					break;
				}
	
				rewardCount.text = pair.Value.ToString();
			}
		}

		public void SetGlobalRewardInfo()
		{
			RewardInfo(ModelManager.Instance.GlobalRankingStorage.GlobalRankingReward);
		}

		public void SetHellRewardInfo()
		{
			RewardInfo(ModelManager.Instance.HellRankingStorage.HellRankingReward);
		}

		/// <summary>
		/// Labels whose texts never change, filled once from Init.
		/// </summary>
		[System.Serializable]
		private class StableLabels
		{
			[SerializeField]
			private UILabel2 title;

			[SerializeField]
			private UILabel2 hellTitle;

			[SerializeField]
			private UILabel2 myRankingLabel;

			[SerializeField]
			private UILabel2 rewardLabel;

			public void SetStableLabels()
			{
				title.text = TextManager.Instance["GlobalRanking.GlobalRankingPopup.Title"];
				hellTitle.text = TextManager.Instance["GlobalRanking.HellRankingPopup.Title"];
				myRankingLabel.text = TextManager.Instance["GlobalRanking.GlobalRankingPopup.MyRankingLabel"];
				rewardLabel.text = TextManager.Instance["GlobalRanking.GlobalRankingPopup.RewardLabel"];
			}
		}

		/// <summary>
		/// One league-change panel with previous and current badge slots; SetSpiteScaler must run
		/// before SetLeagueBadge, since both scalers are null until then.
		/// </summary>
		[System.Serializable]
		private class LeagueInfo
		{
			[SerializeField]
			private GameObject typeObject;

			[SerializeField]
			private UILabel2 prevBadgeLabel;

			[SerializeField]
			private UILabel2 currentBadgeLabel;

			[SerializeField]
			private UISprite prevBadge;

			[SerializeField]
			private UISprite currentBadge;

			[SerializeField]
			private UIAtlas badgeAtlas;

			SpriteScaler prevBadgeIcon;
			SpriteScaler currentBadgeIcon;

			public void SetSpiteScaler()
			{
				prevBadgeIcon = new SpriteScaler(prevBadge, badgeAtlas);
				currentBadgeIcon = new SpriteScaler(currentBadge, badgeAtlas);
			}

			public void SetObject(bool setting)
			{
				typeObject.SetActive(setting);
			}

			public void SetMaintainForm(bool setting)
			{
				prevBadgeLabel.enabled = setting;
				prevBadge.enabled = setting;
				currentBadgeLabel.enabled = setting;
			}

			public void SetLeagueBadge(bool viewPoint, string leagueInfo)
			{
				if(viewPoint)
				{
					prevBadgeIcon.SetSprite(leagueInfo);
				}
				else
				{
					currentBadgeIcon.SetSprite(leagueInfo);
				}
			}

			public void SetLeagueLabel(bool viewPoint, string leagueInfo)
			{
				if(viewPoint)
				{
					prevBadgeLabel.text = leagueInfo;
				}
				else
				{
					currentBadgeLabel.text = leagueInfo;
				}
			}
		}
	}
}
