/*
 * Points a projectile's visual along its flight. While the animation is on, each frame rotates the
 * target to the angle of the physics velocity, clamped to ±90°; for example, XSpeed 10 and YSpeed
 * 10 give 45°. Start and Stop reset the rotation first. The physics component is taken from the
 * same object when it is not assigned.
 */
using UnityEngine;

public class ObjectProjectileAnimation : ObjectAnimation
{
	[SerializeField]
	private ObjectPhysics physics;
	[SerializeField]
	private Transform target;

	[SerializeField]
	private bool isOn;

	protected override void SetRefs()
	{
		base.SetRefs();

		if (physics == null)
		{
			physics = GetComponent<ObjectPhysics>();
		}
	}

	public override void StartAnimation()
	{
		base.StartAnimation();
		isOn = true;
		target.transform.localRotation = Quaternion.Euler(0, 0, 0);

		SetVisualDirection();
	}

	public override void StopAnimation()
	{
		base.StopAnimation();
		isOn = false;
		target.transform.localRotation = Quaternion.Euler(0, 0, 0);

		SetVisualDirection();
	}

	void Update()
	{
		SetVisualDirection();
	}

	void SetVisualDirection()
	{
		if (ownerActor != null && ownerActor.IsDying == false)
		{
			if (isOn == true)
			{
				// visual of plus z is --->
				target.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Clamp(Mathf.Atan2(physics.YSpeed, physics.XSpeed) * Mathf.Rad2Deg, -90, 90));
			}
		}
		else if (ownerActor != null && ownerActor.IsDying == true && isOn == true)
		{
			// For a dying owner, if this object's own z angle lies strictly between 0 and 180, the
			// target is turned to 270.
			if (transform.localRotation.eulerAngles.z > 0)
			{
				if (transform.localRotation.eulerAngles.z < 180)
				{
					target.transform.localRotation = Quaternion.Euler(0, 0, 270);
				}
			}
		}
	}
}
