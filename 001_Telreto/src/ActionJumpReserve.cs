/*
 * Schedules a regular jump through HeroController, unless the owner's physics reports following;
 * the delay is the hero interval divided by the tile result speed.
 */
using UnityEngine;
using System.Collections;

using Telreto.FxR;

public class ActionJumpReserve : ActionBase 
{
	protected override void ProcessApplying()
	{
		if (!this.ownerActor.GetComponent<ObjectPhysics>().IsFollowing)
		{
			HeroController.Instance.SetJumpingTarget( HeroController.Instance.interval / TileController.Instance.TileResultSpeedIndependent );
		}
	}

	IEnumerator JumpAfterCoroutine(float after)
	{
		yield return new WaitForSeconds(after);
		if (targetActor != null)
		{
			targetActor.JumpOrDoubleJump();
		}
		base.ProcessApplying();
	}
}
