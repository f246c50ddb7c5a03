/*
 * Spawns a particle effect, loaded by animation name, as a child of this object when started, and
 * destroys it when stopped or after a delay. PerformanceManager's priority check can refuse a
 * start. When disableWhenFollowing is set, both start and stop are ignored while the target
 * physics is following. CheckTimeLeft reports how long the current particles can live.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR;

public class ObjectParticleAnimation : ObjectAnimation
{
	[SerializeField]
	private int priority = 0;

	[SerializeField]
	protected bool disableWhenFollowing;

	[SerializeField]
	protected ObjectPhysics targetPhysics;

	[SerializeField]
	private Transform particleToUse;
	
	[SerializeField]
	private Vector3 particleOffset = new Vector3();
	
	[SerializeField]
	private Vector3 size = new Vector3(0.5f, 0.5f, 0.5f);
	
	private Transform currentlyUsingParticle;

	[SerializeField]
	private bool shouldConsiderBoneAnimation;
	[SerializeField]
	private ObjectBoneSystem boneSystem;

	[SerializeField]
	private bool detachAfterCreation = false;

	private void OnDespawned ()
	{
		StopAnimation ();
	}

	public override void LoadResource (SlotToActor slotToAtor)
	{
		base.LoadResource (slotToAtor);
		
		if (animationName != string.Empty)
		{
			// Effects are loaded from the Particle Ingame folder by the resolved animation name.
			particleToUse = ResourceManager.Instance.LoadEffectResource("Particle Ingame/" + animationName);
		}
	}
	
	public override void StartAnimation ()
	{
		if (PerformanceManager.Instance != null
		    && !PerformanceManager.Instance.CheckAvail(priority))
		{
			return;
		}
		
		if (disableWhenFollowing
		    && targetPhysics != null
		    && targetPhysics.IsFollowing)
		{
			return;
		}

		base.StartAnimation ();
		
		// A still-active previous instance is destroyed first, so a start never leaves two copies
		// attached.
		if (currentlyUsingParticle != null
		    && currentlyUsingParticle.gameObject.activeSelf)
		{
			StopAnimation ();
		}
		
		if (particleToUse == null)
		{
			return;
		}

		currentlyUsingParticle = Instantiate (particleToUse) as Transform;
		if (currentlyUsingParticle != null)
		{
			currentlyUsingParticle.parent = transform;
			currentlyUsingParticle.localPosition = particleOffset;
			currentlyUsingParticle.localRotation = Quaternion.Euler(new Vector3(0,0,0));
			// The x size takes the sign of this object's x scale: with an x scale of -2, the local
			// x becomes -size.x.
			currentlyUsingParticle.localScale = new Vector3(size.x * transform.localScale.x / Mathf.Abs(transform.localScale.x), size.y, size.z);
		}
		if (shouldConsiderBoneAnimation
		    && boneSystem != null
		    && boneSystem.ShouldChangePivotToKnee)
		{
			// With the bone system on a knee pivot, the effect is lowered by 0.5 in world space,
			// matching the renderer's lowered pivot.
			currentlyUsingParticle.transform.position = new Vector3(currentlyUsingParticle.transform.position.x, currentlyUsingParticle.transform.position.y - 0.5f, currentlyUsingParticle.transform.position.z);
		}

		if (detachAfterCreation)
		{
			// A detached effect is forgotten here, so later stops do not destroy it.
			currentlyUsingParticle.transform.parent = null;
			currentlyUsingParticle = null;
		}
	}
	
	public override void StopAnimation ()
	{
		// While following, stop is ignored and the effect keeps playing.
		if (disableWhenFollowing
		    && targetPhysics != null
		    && targetPhysics.IsFollowing)
		{
			return;
		}

		base.StopAnimation ();
		
		if (currentlyUsingParticle != null)
		{
			Destroy(currentlyUsingParticle.gameObject);
			currentlyUsingParticle = null;
		}
	}
	
	public override void StopAnimationAfter (float time)
	{
		base.StopAnimationAfter (time);
		
		StartCoroutine (StopAnimationAfterCoroutine(time));
	}

	public override float CheckTimeLeft()
	{
		base.CheckTimeLeft ();

		if (currentlyUsingParticle == null)
		{
			return 0;
		}

		// Returns the largest maxEnergy among the effect's ParticleEmitters: emitters of 1.5 and 2
		// give 2. With no instance or no emitter it returns 0.
		float maxEnergy = float.MinValue;

		foreach( ParticleEmitter emitter in currentlyUsingParticle.GetComponentsInChildren<ParticleEmitter>() )
		{
			maxEnergy = Mathf.Max (maxEnergy, emitter.maxEnergy);
		}

		if (maxEnergy != float.MinValue)
		{
			return maxEnergy;
		}
		else
		{
			return 0;
		}
	}
	
	IEnumerator StopAnimationAfterCoroutine (float time)
	{
		yield return new WaitForSeconds (time);
		
		StopAnimation ();
	}
}
