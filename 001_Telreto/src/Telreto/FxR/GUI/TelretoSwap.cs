/*
 * Swaps two transforms' places with a pair of HOTween tweens, each moving one to where the other
 * started, with the same timing, delay, loops and easing.
 */
using Holoville.HOTween;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public static class TelretoSwap
	{
		/// <summary>
		/// Tweens a and b to each other's local positions.
		/// </summary>
		public static void Swap(Transform a, Transform b, float duration, float delay, int loop, LoopType loopType, EaseType easeType)
		{
			// Both start positions are read before either tween is made, so each target is the
			// other's place before anything moves.
			Vector3 aPosition = a.localPosition;
			Vector3 bPosition = b.localPosition;

			HOTween.To(a, duration, new TweenParms().Prop("localPosition", bPosition)
				.Delay(delay).Ease(easeType).Loops(loop, loopType));
			HOTween.To(b, duration, new TweenParms().Prop("localPosition", aPosition)
				.Delay(delay).Ease(easeType).Loops(loop, loopType));
		}
	}
}
