/*
 * Plays the named clip on the ObjectBoneSystem found under the owner actor when started, and stops
 * that clip when stopped.
 */
using UnityEngine;
using Telreto.FxR;

public class ObjectBoneAnimation : ObjectAnimation
{
	private ObjectBoneSystem objectBone;

	[SerializeField]
	private bool shouldOverridePivot;
	
	public override void LoadResource (SlotToActor slotToActor)
	{
		base.LoadResource (slotToActor);

		// Looked up again on each load; if none is found, start and stop do nothing.
		objectBone = ownerActor.GetComponentInChildren<ObjectBoneSystem>();
	}
	
	public override void StartAnimation ()
	{
		base.StartAnimation ();

		if (objectBone != null)
		{
			objectBone.PlayClip(animationName);
			
			if (shouldOverridePivot)
			{
				// Pins the pivot at 0, replacing the knee offset that PlayClip may have just
				// applied.
				objectBone.SetPivot(0);
			}
		}
	}
	
	public override void StopAnimation ()
	{
		base.StopAnimation ();
		
		if (objectBone != null)
		{
			objectBone.StopClip(animationName);
		}
	}
}
