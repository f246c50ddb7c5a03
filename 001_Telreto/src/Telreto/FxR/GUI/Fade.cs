/*
 * Fades full-screen black and white overlay sprites using HOTween alpha tweens. Each Show call
 * starts a coroutine that either snaps the card opaque or tweens it in. It then waits and, one
 * frame later, resets alpha to 1 and tweens to the requested alpha. A white fade is skipped while
 * either card is tweening, whereas a black fade first kills the running tweens on both cards.
 * OnDestroy kills both tweens.
 */
using Holoville.HOTween;
using System.Collections;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class Fade : MonoBehaviour
	{
		[SerializeField]
		UISprite fadeBlack;
		[SerializeField]
		UISprite fadeWhite;

		public bool IsWorking
		{
			get
			{
				return
					HOTween.IsTweening(fadeBlack) ||
					HOTween.IsTweening(fadeWhite);
			}
		}

		public bool IsBlacked
		{
			get
			{
				// The 0.1 threshold counts a nearly clear card as not blacked; for example, alpha
				// 0.05 returns false.
				if (fadeBlack.alpha > 0.1F)
					return true;

				return false;
			}
		}

		public void ShowWhite(float inTime, float stayingTime, float outTime, float alpha)
		{
			// Avoid hotween bugs
			if (HOTween.IsTweening(fadeWhite))
				return;
			if (HOTween.IsTweening(fadeBlack))
				return;

			StartCoroutine(ShowWhiteCoroutine(inTime, stayingTime, outTime, alpha));
		}

		IEnumerator ShowWhiteCoroutine(float inTime, float stayingTime, float outTime, float alpha)
		{
			// A negative inTime snaps the card opaque with no fade-in, so only stayingTime sets
			// the wait.
			if (inTime < 0)
			{
				fadeWhite.alpha = 1.00f;
				if (stayingTime > 0)
					yield return new WaitForSeconds(stayingTime);

				StartCoroutine(HideWhiteCardAfter1Frame(outTime, alpha));
			}
			else
			{
				fadeWhite.alpha = 0f;

				// The white card fades in to full white during inTime.
				HOTween.To(fadeWhite, inTime, new TweenParms().Prop("alpha", 1f));
				// The fade-in and the hold are waited out together; for example, inTime 0.5 and
				// stayingTime 1 wait 1.5 seconds before the fade-out is scheduled.
				if (inTime + stayingTime > 0)
					yield return new WaitForSeconds(inTime + stayingTime);

				StartCoroutine(HideWhiteCardAfter1Frame(outTime, alpha));
			}
		}

		IEnumerator HideWhiteCardAfter1Frame(float outTime, float alpha)
		{
			yield return 1;
			HideWhiteCard(outTime, alpha);
		}

		void HideWhiteCard(float outTime, float alpha)
		{
			// A negative outTime leaves the card at its current alpha until another call changes
			// it.
			if (outTime < 0)
				return;

			fadeWhite.alpha = 1;
			// The end alpha comes from the caller: 0 clears the card, while 0.5 leaves it half
			// covered.
			HOTween.To(fadeWhite, outTime, new TweenParms().Prop("alpha", alpha));
		}

		public void ShowBlack(float inTime, float stayingTime, float outTime, float alpha)
		{
			// Avoid hotween bugs
			if (HOTween.IsTweening(fadeWhite))
				HOTween.Kill(fadeWhite);
			if (HOTween.IsTweening(fadeBlack))
				HOTween.Kill(fadeBlack);

			StartCoroutine(ShowBlackCoroutine(inTime, stayingTime, outTime, alpha));
		}

		IEnumerator ShowBlackCoroutine(float inTime, float stayingTime, float outTime, float alpha)
		{
			if (inTime < 0)
			{
				fadeBlack.alpha = 1.00f;
				if (stayingTime > 0)
					yield return new WaitForSeconds(stayingTime);

				StartCoroutine(HideBlackCardAfter1Frame(outTime, alpha));
			}
			else
			{
				fadeBlack.alpha = 0f;
				// Fades in to full black, then HideBlackCard resets to 1 and fades to the
				// given alpha.
				HOTween.To(fadeBlack, inTime, new TweenParms().Prop("alpha", 1f));

				if (inTime + stayingTime > 0)
					yield return new WaitForSeconds(inTime + stayingTime);

				StartCoroutine(HideBlackCardAfter1Frame(outTime, alpha));
			}
		}

		IEnumerator HideBlackCardAfter1Frame(float outTime, float alpha)
		{
			yield return 1;
			HideBlackCard(outTime, alpha);
		}

		void HideBlackCard(float outTime, float alpha)
		{
			if (outTime < 0)
				return;

			fadeBlack.alpha = 1;
			HOTween.To(fadeBlack, outTime, new TweenParms().Prop("alpha", alpha));
		}

		void OnDestroy()
		{
			HOTween.Kill(fadeWhite);
			HOTween.Kill(fadeBlack);
		}
	}
}
