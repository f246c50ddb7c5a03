/*
 * An enemy behavior that picks a facing from flags and from its x position relative to the origin,
 * then each frame turns that facing into horizontal physics speed. RunningAI decides facing,
 * dashing and attacking, and Update applies movement only once IsAvail holds and the post-spawn
 * freeze has elapsed. Speed is shared state: an attack sets it to 0, and leaving the attack range
 * or StopAI restores the value captured in StartAI.
 */
using UnityEngine;

public class AIAvoidSuicide : AIBase
{
	bool isDashing;
	bool isAttacking;

	[SerializeField]
	bool useRelativeSpeed;
	float originalSpeed;

	[SerializeField]
	bool shouldAddTileSpeed;

	[SerializeField]
	bool turnWhenNear;
	[SerializeField]
	bool turnRightWhenHurt;
	[SerializeField]
	bool turnLeftWhenHurt;
	[SerializeField]
	bool turnWhenRandom;

	[SerializeField]
	bool dashWhenNear;


	[SerializeField]
	bool attackWhenNear;

	[SerializeField]
	float speed = 5f;

	[SerializeField]
	float freezeWhenBorn = 1f;
	float timeSinceBorn;

	/// <summary>
	/// Dashing triples the speed, and relative mode divides by SpeedRatio; for example, speed 5,
	/// ratio 2 and dashing gives 7.5.
	/// </summary>
	float ResultSpeed
	{
		get
		{
			if (useRelativeSpeed)
			{
				if(isDashing)
					return speed * 3f / SpeedController.Instance.SpeedRatio;
				else
					return speed / SpeedController.Instance.SpeedRatio;
			}else
			{
				if(isDashing)
					return speed * 3f;
				else
					return speed;
			}
		}
	}

	void OnSpawned()
	{
		timeSinceBorn = 0;
	}

	protected override void StartAI()
	{
		originalSpeed = speed;
		RunningAI ();
	}

	protected override void RunningAI()
	{
		if (physics != null && actor != null)
		{

			if(!HeroController.Instance.HeroEffect.IsBerserk)
			{
				// Random.value above 0.9 gives about a one-in-ten chance per RunningAI call to
				// flip facing.
				if (turnWhenRandom && Random.value > 0.9f)
				{
					Turn ();
				}

				if (turnWhenNear)
				{
					// Between x 0 and 10 the unit faces right; anywhere else it faces left.
					if (transform.position.x > 0f
						&& transform.position.x < 10f)
					{
						if(Random.value < 0.3f)
						{
							actor.BroadcastEvent(EventTypeForAction.ATTACKING, false);
						}

						Turn (ObjectFacingDirection.RIGHT);
					} else
						Turn (ObjectFacingDirection.LEFT);
				}

				// Any HP ratio other than 1 counts as hurt; if both hurt flags are set, left wins
				// because it runs second.
				if (turnRightWhenHurt && actor.HpLeftRatio != 1f)
					Turn (ObjectFacingDirection.RIGHT);
				
				if (turnLeftWhenHurt && actor.HpLeftRatio != 1f)
					Turn (ObjectFacingDirection.LEFT);
				
			}else
			{
				Turn (ObjectFacingDirection.LEFT);
			}

			if (dashWhenNear)
			{
				if(transform.position.x > 0f
				   && transform.position.x< 15f / SpeedController.Instance.SpeedRatio)
				{
					// The upward kick of 35 happens only on entering a dash while grounded (YSpeed
					// 0), yet isDashing is set even when the kick is skipped.
					if (isDashing == false && !HeroController.Instance.HeroEffect.IsBerserk && physics.YSpeed == 0f)
					{
						physics.YSpeed += 35;
					}
					
					isDashing = true;
				}
				else
				{
					isDashing = false;
				}
			}

			if(attackWhenNear)
			{
				if(transform.position.x > 0f
				   && transform.position.x < 25f
				   && isAttacking == false)
				{
					if (!HeroController.Instance.HeroEffect.IsBerserk && physics.YSpeed == 0f)
					{
						speed = 0f;
						Turn (ObjectFacingDirection.LEFT);
						actor.BroadcastEvent(EventTypeForAction.ATTACKING, false);
					}
					
					// Only StopAI clears this, so the attack triggers once per AI run.
					isAttacking = true;
				}
				else
				{
					speed = originalSpeed;
				}
			}
		}
	}

	protected override void Update()
	{
		base.Update ();

		// While frozen or unavailable, the timer still advances and x speed is held at 0.
		if (IsAvail && timeSinceBorn >= freezeWhenBorn)
		{
			ApplyMovement();
		} else
		{
			timeSinceBorn += Time.deltaTime;

			if (physics != null)
				physics.XSpeed = 0;
		}
	}


	protected virtual void ApplyMovement()
	{
		if (actor.Direction == ObjectFacingDirection.RIGHT)
		{
			physics.XSpeed = ResultSpeed;
			// Tile speed is subtracted whichever way the unit faces.
			if (shouldAddTileSpeed)
				physics.XSpeed -= TileController.Instance.TileResultSpeed;
		} else
		{
			physics.XSpeed = ResultSpeed * -1f;
			if (shouldAddTileSpeed)
				physics.XSpeed -= TileController.Instance.TileResultSpeed;
		}
	}

	void Turn()
	{
		if(actor.Direction == ObjectFacingDirection.LEFT)
			Turn(ObjectFacingDirection.RIGHT);
		else
			Turn(ObjectFacingDirection.LEFT);
	}

	/// <summary>
	/// A request to face right is overridden left of the origin: at x -2, RIGHT ends as LEFT.
	/// </summary>
	void Turn(ObjectFacingDirection direction)
	{
		actor.Direction = direction;

		if(actor.Direction == ObjectFacingDirection.RIGHT)
		{
			if(actor.transform.position.x < 0)
				actor.Direction = ObjectFacingDirection.LEFT;
		}
	}

	protected override void StopAI()
	{
		speed = originalSpeed;
		physics.XSpeed = 0f;
		isDashing = false;
		isAttacking = false;
	}

}
