/*
 * When started, makes the target bone system show black for duration seconds (0.2 by default)
 * through DoHitWhite.
 */
using UnityEngine;

public class ObjectHitAnimation : ObjectAnimation
{
	[SerializeField]
	private ObjectBoneSystem targetBoneSystem;
	[SerializeField]
	private float duration = 0.2f;
	
	public override void StartAnimation ()
	{
		if (targetBoneSystem != null)
		{
			targetBoneSystem.DoHitWhite(duration, false);
		}
	}
}
