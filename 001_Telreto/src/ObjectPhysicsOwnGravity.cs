/*
 * Replaces the shared gravity with a per-object one, baseGravity times gravityConstant (-98 by
 * default), and writes through YSpeed, whose setter drops non-positive values while grounded.
 */
using UnityEngine;

public class ObjectPhysicsOwnGravity : ObjectPhysics
{

	private float baseGravity = -9.8f;
	[SerializeField]
	private float gravityConstant = 10.0f;

	protected override void ProcessGravity()
	{
		if (IsBuoyant == true)
		{
			return;
		}
		
		if (ShouldApplyGravity == false)
		{
			return;
		}
		
		if (IsOnGround == false)
		{
			YSpeed += baseGravity * gravityConstant * Time.deltaTime;
		}
		else
		{
			if (YSpeed < 0)
			{
				YSpeed = 0;
			}
		}
		
		if (transform.position.y <= PhysicsController.Instance.AbyssHeight)
		{
			YSpeed = 0;
		}
	}
}
