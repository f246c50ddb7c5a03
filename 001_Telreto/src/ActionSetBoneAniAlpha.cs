/*
 * Starts the hit-white effect with alphaDuration on each bone system under targetVisual when
 * applied.
 */
using UnityEngine;

using Telreto.FxR;

public class ActionSetBoneAniAlpha : ActionBase 
{
	[SerializeField] private float alphaDuration;
	[SerializeField] private GameObject targetVisual;

	protected override void ProcessApplying()
	{
		ObjectBoneSystem[] boneSystems = targetVisual.GetComponentsInChildren<ObjectBoneSystem>();

		foreach (var boneSystem in boneSystems)
		{
			boneSystem.DoHitWhite(alphaDuration, true);
		}
	}
}
