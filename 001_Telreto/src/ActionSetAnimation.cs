/*
 * Tweens a tk2d sprite's color and local scale from configured start values to end values with
 * HOTween when applied. Each tween has its own delay, ease and duration. Reset snaps the sprite
 * back to the start values.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

using System.Collections;
using Telreto.FxR;



public class ActionSetAnimation : ActionBase 
{
	[SerializeField]
	private tk2dSprite targetVisual;
	[SerializeField]
	private float colorDelay;
	[SerializeField]
	private EaseType colorEaseType;
	[SerializeField]
	private float scaleDelay;
	[SerializeField]
	private EaseType scaleEaseType;
	
	[SerializeField]
	private float colorDuration = 2f; 
	[SerializeField]
	private Color ColorFrom = Color.clear;
	[SerializeField]
	private Color ColorTo = Color.white;
	[SerializeField]
	private float scaleDuration = 2f; 
	[SerializeField]
	private Vector3 ScaleFrom = Vector3.zero;
	[SerializeField]
	private Vector3 ScaleTo = Vector3.one;
	
	private bool animationPlaying;
	
	protected override void Reset()
	{
		base.Reset();
		if (targetVisual != null)
		{
			targetVisual.color = ColorFrom;
			targetVisual.transform.localScale = ScaleFrom; 
		}
	}
	
	protected override void ProcessApplying()
	{
		StartAnimation();
	}

	[ContextMenu("StartAnimation")]
	void StartAnimation()
	{
		if (targetVisual == null)
		{
			return;
		}
		
		// Snapping to the start values first makes each run animate the full range, wherever the
		// sprite was left.
		targetVisual.color = ColorFrom;
		targetVisual.transform.localScale = ScaleFrom; 
		
		// The color and scale tweens run independently, so with the default 2-second durations
		// they end together only when their delays match.
		TweenParms colorParms = new TweenParms().Delay(colorDelay).Ease(colorEaseType).Prop("color", ColorTo);
		HOTween.To(targetVisual, colorDuration, colorParms);
		
		TweenParms scaleParms = new TweenParms().Delay(scaleDelay).Ease(scaleEaseType).Prop("localScale", ScaleTo);
		HOTween.To(targetVisual.transform, scaleDuration, scaleParms);
	}

	IEnumerator startScaleAnimationCoroutine()
	{
		yield return new WaitForSeconds(scaleDelay);
	}


}
