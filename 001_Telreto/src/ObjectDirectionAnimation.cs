/*
 * While started, mirrors a target transform each frame to match the owner's facing: left sets x
 * scale to -1 and right sets it to 1. Other directions leave the scale unchanged.
 */
using UnityEngine;

public class ObjectDirectionAnimation : ObjectAnimation
{
	[SerializeField]
	private bool isOn;

	[SerializeField]
	private Transform targetVisual;
	
	public override void StartAnimation()
	{
		base.StartAnimation ();
		
		isOn = true;
		
		SetVisualDirection ();
	}
	
	public override void StopAnimation()
	{
		base.StopAnimation ();
		
		// Once off, Update no longer changes the scale, so the last value stays.
		isOn = false;
		SetVisualDirection ();
	}
	
	private void Update ()
	{
		SetVisualDirection ();
	}
	
	private void SetVisualDirection()
	{
		if (isOn
		    && ownerActor != null)
		{
			switch (ownerActor.Direction)
			{
			case ObjectFacingDirection.LEFT:
				
				if (targetVisual != null)
				{
					targetVisual.transform.localScale = new Vector3(-1,1,1);
				}
				break;
			case ObjectFacingDirection.RIGHT:
				
				if (targetVisual != null)
				{
					targetVisual.transform.localScale = new Vector3(1,1,1);
				}
				break;
			}
		}
	}
}
