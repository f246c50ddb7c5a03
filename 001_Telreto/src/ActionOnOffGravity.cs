/*
 * Turns gravity on the target physics on or off per targetValue each time it applies.
 */
using UnityEngine;

public class ActionOnOffGravity : ActionBase 
{
	[SerializeField]
	private bool targetValue;
	
	protected override void ProcessApplying()
	{
		if (targetPhysics != null)
		{
			targetPhysics.ShouldApplyGravity = targetValue;
		}
		
		base.ProcessApplying();
	}
}
