/*
 * Pins the owner to the target's position plus a settable offset each time the action applies,
 * keeping the owner's own z.
 */
using UnityEngine;

public class ActionFollowTarget : ActionBase 
{
	private Vector3 distanceFromTarget;
	public Vector3 DistanceFromTarget
	{
		get
		{
			return distanceFromTarget;
		}
		set
		{
			distanceFromTarget = value;
		}
	}

	protected override void ProcessApplying()
	{
		if (targetActor != null
			&& ownerActor != null)
		{
			Vector3 newPosition = targetActor.transform.position + distanceFromTarget;
			ownerActor.transform.position = new Vector3(newPosition.x, newPosition.y, ownerActor.transform.position.z);
		}
		base.ProcessApplying();
	}
}
