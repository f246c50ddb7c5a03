/*
 * Sets the target physics' buoyancy flag to targetValue when a target physics exists.
 */
using UnityEngine;

public class ActionOnOffBuoyancy : ActionBase 
{
	[SerializeField]
	private bool targetValue;

	protected override void ProcessApplying()
	{
		if( targetPhysics != null )
		{
			targetPhysics.IsBuoyant = targetValue;
		}
		
		base.ProcessApplying();
	}
}
