/*
 * Fills and shows the end-of-run item popup in one of two modes: game over offers a revival item
 * and time over offers a berserk item. Each mode turns the matching icon on, sets the localized
 * texts and the item count from storage, and, when shown, drains a progress bar over the given
 * duration in real time.
 */
using UnityEngine;
using System.Collections;

using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
	public class ItemView : PopupView
	{
		[SerializeField]
		GameObject parentRoot;

		[SerializeField]
		tk2dSprite resurrectionIcon;
		[SerializeField]
		tk2dSprite berserkIcon;
		[SerializeField]
		EasyFontTextMesh situationTitle;
		[SerializeField]
		EasyFontTextMesh infoTitle;
		[SerializeField]
		EasyFontTextMesh infoDescription;
		[SerializeField]
		EasyFontTextMesh buttonTitle;

		[SerializeField]
		tk2dUIProgressBar timeLeft;
		[SerializeField]
		EasyFontTextMesh count;

		public ItemView () : base ()
		{
		}

		/// <summary>
		/// Starts with the popup hidden until SetGameOver or SetTimeOver shows it.
		/// </summary>
		public override void Init ()
		{
			base.Init ();

			if (parentRoot != null) {
				parentRoot.SetActive (false);
			}
		}

		/// <summary>
		/// Kills any HOTween tweens that target the progress bar, so none outlive the view.
		/// </summary>
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			if (timeLeft != null) {
				HOTween.Kill (timeLeft);
			}
		}

		/// <summary>
		/// Texts and count are filled even when show is false; only the root's visibility and the
		/// countdown depend on it.
		/// </summary>
		public void SetGameOver (bool show, float duration)
		{
			if (resurrectionIcon != null) {
				resurrectionIcon.gameObject.SetActive (true);
			}
			if (berserkIcon != null) {
				berserkIcon.gameObject.SetActive (false);
			}

			if (situationTitle != null) {
				situationTitle.Text = TextManager.Instance ["Ingame.Info.GameOver"];
			}
			if (infoTitle != null) {
				infoTitle.Text = TextManager.Instance ["Items.revival.Name"];
			}
			if (infoDescription != null) {
				infoDescription.Text = TextManager.Instance ["Items.revival.Description"];
			}
			if (buttonTitle != null) {
				buttonTitle.Text = TextManager.Instance ["Ingame.ItemUse"];
			}
			if (count != null) {
				count.Text = ModelManager.Instance.GamePlayStorage.ResurrectionItemLeft.ToString ();
			}

			if (parentRoot != null) {
				parentRoot.SetActive (show);
			}

			if (show) {
				AnimateTimeLeft (duration);
			}
		}

		public void SetTimeOver (bool show, float duration)
		{
			if (berserkIcon != null) {
				berserkIcon.gameObject.SetActive (true);
			}
			if (resurrectionIcon != null) {
				resurrectionIcon.gameObject.SetActive (false);
			}

			if (situationTitle != null) {
				situationTitle.Text = TextManager.Instance ["Ingame.Info.TimeOver"];
			}
			if (infoTitle != null) {
				infoTitle.Text = TextManager.Instance ["Items.berserk.Name"];
			}
			if (infoDescription != null) {
				infoDescription.Text = TextManager.Instance ["Items.berserk.Description"];
			}
			if (buttonTitle != null) {
				buttonTitle.Text = TextManager.Instance ["Ingame.ItemUse"];
			}
			if (count != null) {
				count.Text = ModelManager.Instance.GamePlayStorage.BerserkItmeLeft.ToString ();
			}

			if (parentRoot != null) {
				parentRoot.SetActive (show);
			}

			if (show) {
				AnimateTimeLeft (duration);
			}
		}

		void AnimateTimeLeft (float duration)
		{
			this.StartCoroutine (AnimateTimeLeftCoroutine (duration));
		}

		/// <summary>
		/// Measures elapsed time with realtimeSinceStartup, so the bar keeps draining while
		/// Time.timeScale is 0. With a 5 s duration, after 2 s the value is 1 - 2/5 = 0.6. A
		/// duration of 0 or less skips the loop and leaves the bar full.
		/// </summary>
		IEnumerator AnimateTimeLeftCoroutine (float duration)
		{
			if (timeLeft != null) {
				timeLeft.Value = 1;
			}
			float realTimePassed = 0;
			float previousRealTime = Time.realtimeSinceStartup;
			while (realTimePassed < duration) {
				realTimePassed += Time.realtimeSinceStartup - previousRealTime;
				previousRealTime = Time.realtimeSinceStartup;
				if (timeLeft != null) {
					timeLeft.Value = 1 - realTimePassed / duration;
				}
				yield return 1f;
			}
		}
	}
}
