/*
 * Drives the popup where the player picks between the normal and hell game modes. Init writes
 * localized mode names and descriptions into whichever labels are assigned. SetHellLocked switches
 * the hell-mode parts between an unlocked look and a locked look. The two score setters turn
 * grade, ranking and score into text for one ScoreInfoView per mode. Text is fetched from
 * TextManager.Instance by key on every call. The lock state and the score info are set apart from
 * Init, and each can be set again whenever new data arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR.Util;

namespace Telreto.FxR.GUI 
{
	public class ModeSelectPopupView : PopupView
	{
		[SerializeField] UILabel2 normalNameLabel;
		[SerializeField] UILabel2 hellNameLabel;
		[SerializeField] UILabel2 normalDescriptionLabel;
		[SerializeField] UILabel2 hellDescriptionLabel;
		
		[SerializeField] UILabel2 hellLockedLabel;
		[SerializeField] GameObject hellLockedCarrier;
		[SerializeField] UILabel2 hellLockedName;

		[SerializeField] GameObject hellModeButton;

		[SerializeField] ScoreInfoView normalModeScoreSet;
		[SerializeField] ScoreInfoView hellModeScoreSet;

		/// <summary>
		/// Objects that are visible only while hell mode is unlocked; SetHellLocked hides all of
		/// them when locked.
		/// </summary>
		[SerializeField] List<GameObject> hellLockHideObjects;

        public override void Init()
        {
            base.Init();

			if (normalNameLabel != null)
			{
				normalNameLabel.text = TextManager.Instance["GameMode.Normal.Name"];
			}

			if (hellNameLabel != null)
			{
				hellNameLabel.text = TextManager.Instance["GameMode.Hell.Name"];
			}

			// The locked overlay gets the same hell-mode name as the regular name label, so the
			// mode stays identified while locked.
			if (hellLockedName != null)
			{
				hellLockedName.text = TextManager.Instance["GameMode.Hell.Name"];
			}

			if (normalDescriptionLabel != null)
			{
				normalDescriptionLabel.text = TextManager.Instance["GameMode.Normal.Description"];
			}

			if (hellDescriptionLabel != null)
			{
				hellDescriptionLabel.text = TextManager.Instance["GameMode.Hell.Description"];
			}

			if (hellLockedLabel != null)
			{
				hellLockedLabel.text = TextManager.Instance["GameMode.Hell.LockedDescription"];
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetHellLocked(bool locked)
		{
			// A null list is skipped, but each entry in it must be assigned, since SetActive is
			// called on every element.
			if (hellLockHideObjects != null)
			{
				foreach (GameObject hideObject in hellLockHideObjects)
				{
					hideObject.SetActive(!locked);
				}
			}

			if (hellLockedCarrier != null)
			{
				hellLockedCarrier.SetActive (locked);
			}

			if (hellLockedName != null)
			{
				hellLockedName.gameObject.SetActive (locked);
			}

			if (hellModeButton != null)
			{
				// The button stays visible but stops taking clicks once its collider is off. The
				// button object needs a BoxCollider, or GetComponent returns null here.
				hellModeButton.GetComponent<BoxCollider>().enabled = !locked;
			}
		}

		public void SetNormalScoreInfo(string mainGrade, string subGrade, int ranking, long score)
		{
			var gradeIconName = CommonUtil.LeagueGradeToPlateName(mainGrade, subGrade);
			// The ranking fills the localized postfix format, so with ranking 12 the format's {0}
			// becomes 12.
			var rankingLabel = string.Format(TextManager.Instance["GlobalRanking.Ranking.Postfix"], ranking);

			// The score views are not null-checked, so normalModeScoreSet and hellModeScoreSet
			// must be assigned before either setter runs.
			normalModeScoreSet.SetModeLabel (TextManager.Instance["GameMode.Normal.Name"]);
			normalModeScoreSet.SetGradeIcon (gradeIconName);
			normalModeScoreSet.SetRankingLabel (rankingLabel);
			normalModeScoreSet.SetScoreLabel (score.ToString());
		}

		public void SetHellScoreInfo(string mainGrade, string subGrade, int ranking, long score)
		{
			var gradeIconName = CommonUtil.LeagueGradeToPlateName(mainGrade, subGrade);
			var rankingLabel = string.Format(TextManager.Instance["GlobalRanking.Ranking.Postfix"], ranking);

			hellModeScoreSet.SetModeLabel (TextManager.Instance["GameMode.Hell.Name"]);
			hellModeScoreSet.SetGradeIcon (gradeIconName);
			hellModeScoreSet.SetRankingLabel (rankingLabel);
			hellModeScoreSet.SetScoreLabel (score.ToString());
		}
	}
}
