/*
 * Drives three full-screen sprite cards, black, white and a caller-chosen color, through a fade
 * in, a hold and a fade out with HOTween. Each Show method starts a coroutine that either snaps
 * its card opaque or tweens it up over inTime. The coroutine then waits out the in and hold times,
 * and after one more frame tweens the card back to transparent over outTime. White and color fades
 * refuse to start while any card is tweening, whereas black kills all three cards' tweens and
 * always starts.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
	public class InGameFade : MonoBehaviour {
		
		[SerializeField]
		private BaseSpriteAdapter	fadeBlack;
		[SerializeField]
		private BaseSpriteAdapter	fadeWhite;
		[SerializeField]
		private BaseSpriteAdapter	fadeColor;

		/// <summary>
		/// Checks tweens only, not coroutine waits, so during a hold with no tween running it reads
		/// false and another fade can start.
		/// </summary>
		public bool IsWorking
		{
			get
			{
				return HOTween.IsTweening(this.fadeBlack) || HOTween.IsTweening(this.fadeWhite) || HOTween.IsTweening(this.fadeColor);
			}
		}

		public bool IsBlacked
		{
			get
			{
				// Alpha above 0.1 counts as black, so a card that is mostly faded out already
				// reads as not blacked.
				if(fadeBlack.color.a > 0.1f) return true;
				return false;
			}
		}

		// 4/24 同じでも独立的に明度を調整したいので、それぞれのフェード条件に応じて分けて詳細処理する
		// 動作1度フェードインして1度フェードアウトする
		// inTimeが-1の場合はin動作が存在しない
		// outTimeが-1の場合はout動作が存在しない
		// それ以外は単純に、inする時間をもってfadeIn
		// 上がったままで滞在した後に、out時間をもらってフェードアウト
		// 1度下がる
		public void ShowWhite(float inTime, float stayingTime, float outTime)
		{
			// Example: ShowWhite(0.5, 1, 0.3) tweens to opaque over 0.5 s and holds until 1.5 s
			// after the start. It then waits a frame and fades out over 0.3 s.
			if (this.IsWorking) return;
			this.fadeWhite.color = Color.white;
			StartCoroutine(this.ShowWhiteCoroutine(inTime, stayingTime, outTime));
		}
		
		IEnumerator ShowWhiteCoroutine(float inTime, float stayingTime, float outTime)
		{
			// A negative inTime snaps the card opaque with no in tween; an inTime of 0 takes the
			// tween branch.
			if(inTime < 0.0f)
			{
				this.fadeWhite.alpha = 1.0f;
				if(stayingTime > 0.0f)
				{
					yield return new WaitForSeconds(stayingTime);
				}
				StartCoroutine(this.HideWhiteCardAfter1Frame(outTime));
			}
			else
			{
				// With an in time the white card is set transparent and tweened up to opaque.
				this.fadeWhite.alpha = 0.0f;
				Color targetColor = this.fadeWhite.color;
				targetColor.a = 1.0f;
				HOTween.To(this.fadeWhite, inTime, new TweenParms().Prop("color", targetColor));
				// The wait covers the in tween plus the hold; when they sum to 0 or less, the hide
				// is scheduled at once.
				if(inTime + stayingTime > 0.0f)
				{
					yield return new WaitForSeconds(inTime + stayingTime);
				}
				StartCoroutine(this.HideWhiteCardAfter1Frame(outTime));
			}
		}
		
		IEnumerator HideWhiteCardAfter1Frame(float outTime)
		{
			// A plain yield value resumes on the next frame, so the hide starts one frame after
			// the wait.
			yield return 1.0f;	// 1フレーム
			this.HideWhiteCard(outTime);
		}
		
		void HideWhiteCard(float outTime)
		{
			// A negative outTime leaves the card opaque until something else changes its alpha.
			if (outTime < 0.0f) return;
			
			// Alpha is forced to 1 so the out tween always starts from opaque, even if the in
			// tween had not finished.
			this.fadeWhite.alpha = 1.0f;
			Color targetColor = this.fadeWhite.color;
			targetColor.a = 0.0f;
			HOTween.To(this.fadeWhite, outTime, new TweenParms().Prop("color", targetColor));
		}

		// 動作1度フェードインして1度フェードアウトする
		// inTimeが-1の場合はin動作が存在しない
		// outTimeが-1の場合はout動作が存在しない
		// それ以外は単純に、inする時間をもってfadeIn
		// 上がったままで滞在した後に、out時間をもらってフェードアウト
		// 1度下がる
		public void ShowBlack(float inTime, float stayingTime, float outTime)
		{
			// Kills the running tweens on all three cards, so a black fade cuts off a white or
			// color fade mid-tween.
			if(HOTween.IsTweening(this.fadeWhite)) HOTween.Kill(this.fadeWhite);
			if(HOTween.IsTweening(this.fadeBlack)) HOTween.Kill(this.fadeBlack);
			if(HOTween.IsTweening(this.fadeColor)) HOTween.Kill(this.fadeColor);
			
			StartCoroutine(this.ShowBlackCoroutine(inTime, stayingTime, outTime));
		}
		
		IEnumerator ShowBlackCoroutine(float inTime, float stayingTime, float outTime)
		{
			if(inTime < 0.0f)
			{
				this.fadeBlack.alpha = 1.0f;
				if(stayingTime > 0.0f)
				{
					yield return new WaitForSeconds(stayingTime);
				}
				StartCoroutine(this.HideBlackCardAfter1Frame(outTime));
			}
			else
			{
				this.fadeBlack.alpha = 0.0f;
				Color targetColor = this.fadeBlack.color;
				targetColor.a = 1.0f;
				HOTween.To(this.fadeBlack, inTime, new TweenParms().Prop("color", targetColor));
				if(inTime + stayingTime > 0.0f)
				{
					yield return new WaitForSeconds(inTime + stayingTime);
				}
				StartCoroutine(this.HideBlackCardAfter1Frame(outTime));
			}
		}
		
		IEnumerator HideBlackCardAfter1Frame(float outTime)
		{
			yield return 1.0f;	// 1フレーム
			this.HideBlackCard(outTime);
		}
		
		void HideBlackCard(float outTime)
		{
			if (outTime < 0.0f) return;
			
			this.fadeBlack.alpha = 1.0f;
			Color targetColor = this.fadeBlack.color;
			targetColor.a = 0.0f;
			HOTween.To(this.fadeBlack, outTime, new TweenParms().Prop("color", targetColor));
		}
		
		// 動作1度フェードインして1度フェードアウトする
		// inTimeが-1の場合はin動作が存在しない
		// outTimeが-1の場合はout動作が存在しない
		// それ以外は単純に、inする時間をもってfadeIn
		// 上がったままで滞在した後に、out時間をもらってフェードアウト
		// 1度下がる
		public void ShowColor(Color color, float inTime, float stayingTime, float outTime)
		{
			if (this.IsWorking) return;
			this.fadeColor.color = color;
			StartCoroutine(this.ShowColorCoroutine(color, inTime, stayingTime, outTime));
		}
		
		IEnumerator ShowColorCoroutine(Color color, float inTime, float stayingTime, float outTime)
		{
			// Unlike white and black, an inTime of 0 also snaps the card here.
			if(inTime <= 0.0f)
			{
				this.fadeColor.alpha = 1.0f;
				if(stayingTime > 0.0f)
				{
					yield return new WaitForSeconds(stayingTime);
				}
				StartCoroutine(this.HideColorCardAfter1Frame(color, outTime));
			}
			else
			{
				this.fadeColor.alpha = 0.0f;
				// The in tween goes straight to the given color, so that color's alpha is the
				// level the card reaches; the hide step then forces alpha to 1 before fading it to
				// transparent.
				HOTween.To(this.fadeColor, inTime, new TweenParms().Prop("color", color));
				if(inTime + stayingTime > 0.0f)
				{
					yield return new WaitForSeconds(inTime + stayingTime);
				}
				StartCoroutine(this.HideColorCardAfter1Frame(color, outTime));
			}
		}
		
		IEnumerator HideColorCardAfter1Frame(Color color, float outTime)
		{
			yield return 1.0f;	// 1フレーム
			this.HideColorCard(color, outTime);
		}
		
		void HideColorCard(Color color, float outTime)
		{
			if (outTime < 0.0f) return;
			this.fadeColor.alpha = 1.0f;
			Color targetColor = color;
			targetColor.a = 0.0f;
			HOTween.To(this.fadeColor, outTime, new TweenParms().Prop("color", targetColor));
		}
		
		// 終了
		void OnDestroy()
		{
			// Kills the cards' tweens so none keeps running once this fade is destroyed.
			Holoville.HOTween.HOTween.Kill(this.fadeWhite);
			Holoville.HOTween.HOTween.Kill(this.fadeBlack);
			Holoville.HOTween.HOTween.Kill(this.fadeColor);
		}
	}
}
