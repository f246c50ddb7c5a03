/*
 * Moves the owner actor toward a nearby enemy by adding to a capped velocity each time the action
 * applies. FindNearestTarget picks a target once and keeps it until Reset clears it, or until the
 * target is dying or inactive. ProcessApplying then steers toward that target. The velocity field
 * carries over between calls, and Reset zeroes it together with the target.
 */
using UnityEngine;

using Telreto.FxR;

public class ActionFollowEnemy : ActionBase
{
	private Vector3 velocity = Vector3.zero;
	private ObjectActorInteractive target = null;
	[SerializeField]
	private float gravityConstant = 30f;
	
	[SerializeField]
	private float maxRange = 20f; // max distance to finding object to be attracted
	[SerializeField]
	private float maxSpeed = 10f;

	protected override void Init()
	{
		base.Init();
	}

	protected override void Reset()
	{
		base.Reset();
		velocity = Vector3.zero;
		target = null;
	}

	protected override void ProcessApplying()
	{
		FindNearestTarget();
		
		if (HeroController.Instance.FirstHero != null
			&& target != null
			&& ownerActor != null)
		{
			if (target.IsDying
				|| target.gameObject.activeInHierarchy == false
				|| target.gameObject.activeSelf == false)
			{
				target = null;
				return;
			}
			
			// When the target is left of the owner, the x speed is dropped, so x motion builds up
			// again from zero.
			if (target.transform.position.x < ownerActor.transform.position.x)
			{
				velocity = new Vector3(0f, velocity.y, velocity.z);
			}
			
			Vector2 distance = target.transform.position - ownerActor.transform.position;
			distance = new Vector3(distance.x, distance.y, 0);
			distance = distance.normalized;
			float colliderDistance = distance.sqrMagnitude;
			
			if (colliderDistance < maxRange)
			{
				Vector2 force = gravityConstant / colliderDistance * distance;
				velocity = velocity + new Vector3(force.x * Time.deltaTime, force.y * Time.deltaTime, 0);
				// Clamps speed to maxSpeed and keeps the direction; e.g. velocity (8,8) has
				// magnitude about 11.3 and becomes about (7.07,7.07) with maxSpeed 10.
				if (velocity.magnitude > maxSpeed)
				{
					velocity = velocity.normalized * maxSpeed;
				}
				ownerActor.transform.position = ownerActor.transform.position + velocity * Time.deltaTime;
			}
		}

		base.ProcessApplying();
	}

	private void FindNearestTarget()
	{
		// The search runs only when no target is held, and it measures planar distance from the
		// first hero, not from the owner.
		if (target == null 
			&& HeroController.Instance.FirstHero != null)
		{
			float colliderDistance = Mathf.Infinity;

			SpawnPool pool = ObjectController.Instance.ActorPool;

			for (int i = 0; i < pool.Count; i++)
			{
				Vector3 posDiff = HeroController.Instance.FirstHero.transform.localPosition - pool[i].transform.localPosition;
				posDiff = new Vector3(posDiff.x, posDiff.y, 0);
				float distance = posDiff.magnitude;

				if (pool[i].gameObject.layer == 9
					&& distance < maxRange
					&& pool[i].GetComponentInChildren<ObjectActor>().IsDying == false)
				{
					// A candidate wins only if its x is at least 0 and it is strictly closer than
					// the best so far, so on a tie the earlier pool entry is kept.
					if (pool[i].transform.position.x >= 0
						&& colliderDistance > distance)
					{
						target = pool[i].GetComponentInChildren<ObjectActorInteractive>();
						colliderDistance = distance;
					}
				}
			}
		}
	}
}
