/*
 * Spawns actors by prefab name when the action is applied. ProcessApplying fires one volley at
 * once and schedules each remaining burst volley as a coroutine spaced by intervalOfBurst. Each
 * volley spawns multishotAmount actors. Each actor is placed at the owner's position plus
 * initialPosition, set up through ApplySettingsForSubGameObjects and given a speed from
 * speedModifiers. Subclasses change what is spawned and how it is set up through the virtual
 * hooks.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Telreto.FxR;

public class ActionAddActor : ActionBase
{
    [SerializeField]
    protected string targetPrefabName;
    public string TargetPrefabName
    {
        get
        {
            return targetPrefabName;
        }
    }

    protected string additionalVisualPath;

    [SerializeField]
    Vector2 initialPosition;
    public Vector2 InitialPosition
    {
        get
        {
            return initialPosition;
        }
    }
    [SerializeField]
    protected int multishotAmount = 1;

    [SerializeField]
    protected int burstAmount = 1;

    [SerializeField]
    protected float intervalOfBurst = 0.2f;

    /// <summary>
    /// Counts the volleys fired since the last ProcessApplying. Fire increments it.
    /// </summary>
    protected int savedBurstAmount = 0;
    [SerializeField]
    protected List<Vector2> speedModifiers;
    /// <summary>
    /// Position in speedModifiers that carries over between volleys when
    /// shouldModifierResetAfterMultishot is false.
    /// </summary>
    private int savedMultishotIndex = 0;

    [SerializeField]
    bool invertSpeedWhenMinusX;

    [SerializeField]
    protected bool shouldModifierResetAfterMultishot=true;

    /// <summary>
    /// Lifetime handed to spawned 'Die Automatically' actions. The value -1 leaves their delay
    /// untouched.
    /// </summary>
    protected float life = -1f;

    protected override void ProcessApplying()
    {
        savedBurstAmount = 0;
        // Any burstAmount other than 1, including 0, still fires one volley at once. With 3 and an
        // interval of 0.2, volleys fire at 0, 0.2 and 0.4 seconds.
        if (burstAmount == 1)
        {
            Fire();
        } else
        {
            Fire();
            for(int i = 1; i < burstAmount; i++)
            {
                FireAfter(intervalOfBurst * i);
            }
        }

        base.ProcessApplying();
    }

    void FireAfter(float after)
    {
        StartCoroutine(FireAfterCoroutine(after));
    }

    IEnumerator FireAfterCoroutine(float after)
    {
        yield return new WaitForSeconds(after);
        Fire();
    }

    void OnDespawned()
    {
        // Cancels pending delayed volleys, so no burst shot spawns after OnDespawned has run.
        StopAllCoroutines();
    }

    protected virtual void Fire()
    {
        for (int i = 0; i < multishotAmount; i++)
        {
            ObjectActor targetActor = AskGenerateObjectActor();
            generateActor(targetActor, i);
        }
        savedBurstAmount++;
    }
    
    protected virtual void ApplySettingsForSubGameObjects(ObjectActor actorToUse)
    {
        ActionDie[] actionDieArray = actorToUse.GetComponentsInChildren<ActionDie>();

        foreach (ActionDie actionDie in actionDieArray)
        {
            if (actionDie != null)
            {
                // Skips any ActionDie not named "Die Automatically".
                if (actionDie.name != "Die Automatically")
                    continue;
                if (life != -1f)
                {
                    #region To make target as inactive
                    // Setting the delay, then aborting and reapplying, restarts the die countdown
                    // with the new lifetime.
                    actionDie.DelayBeforeApplying = life;
                    actionDie.AbortApplying();
                    actionDie.ApplyAction();
                    #endregion
                }

            }
        }

        ActionFollowTarget followTarget = actorToUse.GetComponentInChildren<ActionFollowTarget>();
        if(followTarget != null)
        {
            // The cast yields null when the owner is not an ObjectActorInteractive.
            followTarget.TargetActor = ownerActor as ObjectActorInteractive;
            followTarget.DistanceFromTarget = new Vector3(initialPosition.x, initialPosition.y,0f);

            ObjectBoneSystem boneSystem = ownerActor.GetComponentInChildren<ObjectBoneSystem>();
            if(boneSystem != null)
            {
                // The follow offset reuses initialPosition and is lowered by one unit on y when
                // the owner's bones pivot at the knee.
                if(boneSystem.ShouldChangePivotToKnee)
                {
                    Vector3 distance = followTarget.DistanceFromTarget;
                    distance.y = distance.y - 1;
                    followTarget.DistanceFromTarget = distance;
                }
                
            }
        }
    }

    protected virtual ObjectActor AskGenerateObjectActor()
    {
        return ObjectController.Instance.AddObjectActor(targetPrefabName);
    }

    protected virtual void generateActor(ObjectActor targetActor, int multiShotIndex)
    {
        // Nothing is placed or set up when either actor is missing. The spawned actor keeps its
        // own z.
        if (targetActor != null&&ownerActor!=null)
        {
            targetActor.transform.position = new Vector3(ownerActor.transform.position.x+initialPosition.x,
                ownerActor.transform.position.y+initialPosition.y,
                targetActor.transform.position.z);
            
            ApplySettingsForSubGameObjects(targetActor);

            Vector2 speedMod = Vector2.zero;

            // With no modifiers the speed stays zero. In reset mode the index wraps within each
            // volley: 3 modifiers and 5 shots use 0, 1, 2, 0, 1. Otherwise savedMultishotIndex
            // continues from the previous volley and wraps at the end of the list.
            if (speedModifiers.Count > 0)
            {
                if (!shouldModifierResetAfterMultishot)
                {
						if(savedMultishotIndex >= speedModifiers.Count)
						{
							savedMultishotIndex = 0;
						}
						speedMod = speedModifiers[savedMultishotIndex];

						savedMultishotIndex++;
                }
                else
						speedMod = speedModifiers[multiShotIndex % speedModifiers.Count];

                if (invertSpeedWhenMinusX)
                {
                	// Tests this action's own x, not the spawned actor's.
                	if (transform.position.x<0f)
                    	speedMod = new Vector2(-1f * speedMod.x, speedMod.y);
                }
				
            }
            
            //simple move settings
            ObjectPhysics physics = targetActor.GetComponent<ObjectPhysics>();
            if (physics != null)
            {
                physics.XSpeed = speedMod.x;
                physics.YSpeed = speedMod.y;
            }
        }
    }
}
