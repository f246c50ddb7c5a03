/*
 * Makes a sprite appear after a configurable delay: its alpha fades from 0 to 1 while its scale
 * grows from a flat height back to its loaded size. LoadResource records the loaded scale and
 * flattens the sprite. StartAnimation runs a delayed coroutine that starts two HOTween tweens.
 * StopAnimation cancels the coroutine and the tweens and hides the sprite again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Telreto.FxR;

public class ObjectAlphaSizeAnimation : ObjectSpriteSequenceAnimation
{
	private ObjectAlphaSizeAnimation objectBone;

	[SerializeField]
	private EaseType alphaEase = EaseType.Linear;
	
	[SerializeField]
	private float alphaDuration = 2.0f;
	
	[SerializeField]
	private float motionDuration = 2.0f;
	
	[SerializeField]
	private bool useRelativeDelay = true;
	
	[SerializeField]
	private float delay = 1.0f;
	
	[SerializeField]
	private EaseType motionEase = EaseType.EaseOutElastic;
	
	/// <summary>
	/// Scale recorded in LoadResource before the y axis is zeroed; the scale tween grows the sprite
	/// back to it.
	/// </summary>
	private Vector3 originalScale = new Vector3();
	
	protected void OnDespawned ()
	{
		StopAnimation();
	}
	
	public override void LoadResource (SlotToActor slotToActor)
	{
		base.LoadResource (slotToActor);
		
		originalScale = spriteToUse.transform.localScale;
		spriteToUse.transform.localScale = new Vector3(spriteToUse.transform.localScale.x, 0, spriteToUse.transform.localScale.z);
	}
	
	public override void StartAnimation ()
	{
		// Started by name so StopAnimation can cancel a start that is still waiting out its delay,
		// using StopCoroutine with the same name.
		StartCoroutine("ReallyStartAnimationAfterDelay");
	}
	
	private IEnumerator ReallyStartAnimationAfterDelay()
	{
		// The relative delay scales with SpeedController's ratio: a delay of 1 with a ratio of 0.5
		// waits 0.5 seconds.
		if (useRelativeDelay)
		{
			yield return new WaitForSeconds(delay * SpeedController.Instance.SpeedRatio);
		}
		else
		{
			yield return new WaitForSeconds(delay);
		}
		
		// After the base start, the tweens are skipped when the setting carrier's value equals
		// checkSettingIfNot. With no carrier they always run.
		base.StartAnimation ();
		
		// setting
		if (globalSettingBoolCarrier != null &&
		    ((!globalSettingBoolCarrier.value	&& !checkSettingIfNot)
		 ||	(globalSettingBoolCarrier.value 	&&	checkSettingIfNot)))
		{
			yield break;
		}
		
		// Killing running tweens first keeps a restart from leaving two tweens driving the same
		// color and scale.
		HOTween.Kill(spriteToUse);
		HOTween.Kill(spriteToUse.transform);
	
		// Each start resets to invisible and flat, so the full appear plays from the same state
		// every time.
		spriteToUse.color = new Color(spriteToUse.color.r, spriteToUse.color.g, spriteToUse.color.b, 0);
		spriteToUse.transform.localScale = new Vector3(spriteToUse.transform.localScale.x, 0, spriteToUse.transform.localScale.z);
	
		HOTween.To (spriteToUse, alphaDuration, new TweenParms().Prop("color", new Color(spriteToUse.color.r,spriteToUse.color.g,spriteToUse.color.b,1.0f)).Ease(alphaEase));
	
		HOTween.To (spriteToUse.transform, motionDuration, new TweenParms().Prop("localScale", originalScale).Ease(motionEase));
	}
	
	public override void StopAnimation ()
	{
		// Cancelling the coroutine here also stops a start whose delay has not yet elapsed.
		StopCoroutine("ReallyStartAnimationAfterDelay");
		base.StopAnimation ();
		
		HOTween.Kill(spriteToUse);
		HOTween.Kill(spriteToUse.transform);
		
		spriteToUse.color = new Color(spriteToUse.color.r, spriteToUse.color.g, spriteToUse.color.b, 0);
		spriteToUse.transform.localScale = new Vector3(spriteToUse.transform.localScale.x, 0, spriteToUse.transform.localScale.z);
	}
}
