/*
 * Groups the widgets of one ranking mode tab so the ranking screen can show, hide and fill each
 * tab as a unit. Every member skips any widget that is not assigned. The badge sprite can be
 * updated only after SetSpriteScaler has built a scaler for it.
 */
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI {
	using System;
	using UnityEngine;

	/// <summary>
	/// Serializable so its widgets can be assigned as a field of the ranking screen; it is a plain
	/// class, not a component of its own.
	/// </summary>
	[Serializable]
	public class RankingTabParent {
		[SerializeField]
		private UILabel2 targetModeLabel;
		[SerializeField]
		private UILabel2 nextToggleLabel;
		[SerializeField]
		private UILabel2 leagueInfo;
		[SerializeField]
		private UISprite leagueBadge;
		[SerializeField]
		private UISprite tabBackground;

		private SpriteScaler leagueBadgeIcon;

		/// <summary>
		/// Toggles the labels and the badge together; the background is switched separately through
		/// ShowTabBackground.
		/// </summary>
		public void Show(bool show) {
			if (this.targetModeLabel != null) {
				this.targetModeLabel.gameObject.SetActive(show);
			}

			if (this.nextToggleLabel != null) {
				this.nextToggleLabel.gameObject.SetActive(show);
			}

			if (this.leagueInfo != null) {
				this.leagueInfo.gameObject.SetActive(show);
			}

			if (this.leagueBadge != null) {
				this.leagueBadge.gameObject.SetActive(show);
			}
		}

		public void ShowTabBackground(bool show) {
			if (this.tabBackground != null) {
				this.tabBackground.gameObject.SetActive(show);
			}
		}

		/// <summary>
		/// With no badge widget or no atlas, no scaler is created, and SetLeagueInfo then leaves
		/// the badge sprite unchanged.
		/// </summary>
		public void SetSpriteScaler(UIAtlas atlas) {
			if (this.leagueBadge != null && atlas != null) {
				this.leagueBadgeIcon = new SpriteScaler(this.leagueBadge, atlas);
			}
		}

		public void SetModeTitle(string title) {
			if (this.targetModeLabel != null) {
				this.targetModeLabel.text = title;
			}
		}

		public void SetNextToggleLabel(string nextToggleTarget) {
			if (this.nextToggleLabel != null) {
				this.nextToggleLabel.text = nextToggleTarget;
			}
		}

		public void SetLeagueInfo(GlobalRankingStorage.LeagueMainGrade leagueGrade,
								  GlobalRankingStorage.LeagueSubgrade leagueSubGrade) {
			if (this.leagueBadgeIcon != null) {
				// The badge name is built from the enum names of both grades.
				string badgeName = CommonUtil.LeagueGradeToBadgeName(
							leagueGrade.ToString(), leagueSubGrade.ToString());
				this.leagueBadgeIcon.SetSprite(badgeName);
			}

			if (this.leagueInfo != null) {
				// The text is the localized grade name followed directly by the subgrade's enum
				// name, with no separator. A grade outside these five cases leaves the label's
				// previous text.
				switch (leagueGrade) {
					case GlobalRankingStorage.LeagueMainGrade.Diamond:
					this.leagueInfo.text = TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Diamond"] + leagueSubGrade.ToString();
					break;
					case GlobalRankingStorage.LeagueMainGrade.Platinum:
					this.leagueInfo.text = TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Platinum"] + leagueSubGrade.ToString();
					break;
					case GlobalRankingStorage.LeagueMainGrade.Gold:
					this.leagueInfo.text = TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Gold"] + leagueSubGrade.ToString();
					break;
					case GlobalRankingStorage.LeagueMainGrade.Silver:
					this.leagueInfo.text = TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Silver"] + leagueSubGrade.ToString();
					break;
					case GlobalRankingStorage.LeagueMainGrade.Bronze:
					this.leagueInfo.text = TextManager.Instance["GlobalRanking.MainRanking.LeaguName.Bronze"] + leagueSubGrade.ToString();
					break;
				}
			}
		}
	}
}
