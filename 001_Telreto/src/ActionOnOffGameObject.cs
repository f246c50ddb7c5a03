/*
 * Turns the configured GameObject on or off on apply, per targetValue, and does nothing when it is
 * unset.
 */
using UnityEngine;

public class ActionOnOffGameObject : ActionBase 
{
	[SerializeField]
	private GameObject targetGameObject;
	[SerializeField]
	private bool targetValue;
	
	protected override void ProcessApplying()
	{
		if (targetGameObject != null)
		{
			targetGameObject.SetActive(targetValue);
		}
		base.ProcessApplying();
	}
}
