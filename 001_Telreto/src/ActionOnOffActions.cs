/*
 * Sets IsAvail to the same targetValue on each listed action on apply. A null or empty list and
 * null entries are skipped, and the base apply still runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionOnOffActions : ActionBase 
{
	[SerializeField]
	private List<ActionBase> targetActionList;
	[SerializeField]
	private bool targetValue;
	
	protected override void ProcessApplying()
	{
		if (targetActionList != null
			&& targetActionList.Count > 0)
		{
			foreach (var targetAction in targetActionList)
			{
				if (targetAction != null)
				{
					targetAction.IsAvail = targetValue;
				}
			}
		}
		base.ProcessApplying();
	}
}
