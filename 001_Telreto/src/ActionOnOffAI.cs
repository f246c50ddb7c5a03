/*
 * Sets the configured AI's IsAvail to targetValue on apply, and skips a null reference.
 */
using UnityEngine;

public class ActionOnOffAI : ActionBase 
{
	[SerializeField]
	private AIBase targetAI;
	[SerializeField]
	private bool targetValue;
	
	protected override void ProcessApplying()
	{
		if (targetAI != null)
		{
			targetAI.IsAvail = targetValue;
		}
		base.ProcessApplying();
	}
}
