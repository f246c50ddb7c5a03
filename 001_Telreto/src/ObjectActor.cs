/*
 * Runs the life cycle of a game object. Each frame it runs its ALWAYS actions, checks the dead
 * zones and checks HP. On events such as born, die, idle or a broadcast it passes the event to the
 * child ActionBase and ObjectAnimation components whose EventTypeForAction matches. Init runs
 * once, guarded by isInited, and calls Reset, which caches those child components and refills HP.
 * Die runs the matching handlers, sets isDying and starts a coroutine. The coroutine waits, fires
 * the WILL_BE_DESPAWNED handlers and asks ObjectController to remove the actor. isDying stops the
 * per-frame work and repeated deaths.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectActor : MonoBehaviour
{
    /// <summary>
    /// Seconds added after the longest dying animation's remaining time before despawn. With 2 here
    /// and an animation that has 1.5 seconds left, DespawnAfter waits 3.5 seconds.
    /// </summary>
    public float destructionAfterDyingTime = 2f;

    [SerializeField]
    bool isDebug = false;

    [SerializeField]
    ObjectFacingDirection direction = ObjectFacingDirection.LEFT;

    /// <summary>
    /// When true, CheckDeadzone returns at once, so the dead zones never remove this actor; the HP
    /// check still applies.
    /// </summary>
    [SerializeField]
    bool isImmortal = false;

    //When death
    protected bool isDying = false;
    /// <summary>
    /// Set by Die, DieWithOutEvents and CheckDeadzone, and cleared by Reset and Born. While it is
    /// true, Update skips all its work, and Die, DieWithOutEvents and BecomeIdle return early.
    /// </summary>
    public bool IsDying
    {
        get
        {
            return isDying;
        }
    }
    /// <summary>
    /// Never cleared, so Init calls Reset only on its first call; a pooled object gets later resets
    /// from OnDespawned calling Reset directly.
    /// </summary>
    protected bool isInited = false;

    /// <summary>
    /// Reset overwrites this with maxHP, so a value set in the inspector only counts until Init
    /// runs.
    /// </summary>
    [SerializeField]
    protected float currentHP = 0f;

    #region DetermineFacingDirection

    public ObjectFacingDirection Direction
    {
        get
        {
            return direction;
        }
        set
        {
            direction = value;
        }
    }

    #endregion

    #region HP management

    /// <summary>
    /// Max HP value.
    /// </summary>
    [SerializeField]
	private float maxHP = 0;
    /// <summary>
    /// The setter does not touch currentHP; a new maximum fills HP only at the next Reset.
    /// </summary>
    public float MaxHP
    {
        get
        {
            return maxHP;
        }
        set
        {
            maxHP = value;
        }
    }

    /// <summary>
    /// Original max HP value.
    /// </summary>
    private float originalMaxHP;
    public float OriginalMaxHP
    {
        get
        {
            return originalMaxHP;
        }
        set
        {
            originalMaxHP = value;
        }
    }

    /// <summary>
    /// Current HP value
    /// </summary>
    public float CurrentHP
    {
        get
        {
            return currentHP;
        }
        set
        {
            currentHP = value;
        }
    }

    /// <summary>
    /// Gets the hp left ratio - 0.0f ~ 1.0f.
    /// </summary>
    /// <value>
    /// The hp left ratio.
    /// </value>
    public float HpLeftRatio
    {
        // Returns 0 when maxHP is 0, which avoids dividing by zero. Negative ratios are clamped to
        // 0, but values above 1 are not: currentHP 150 with maxHP 100 gives 1.5, and currentHP -20
        // with maxHP 100 gives 0.
        get
        {
            if (maxHP == 0f) return 0f;

            float ratio = currentHP / maxHP;
            if (ratio < 0f)
                return 0f;
            return ratio;
        }
    }

    #endregion

    #region Object information

    // for statistics
    public float GivingScore = 0f;

    /// <summary>
    /// Enemy score bonus for 1-punch
    /// </summary>
    [SerializeField]
    private float onekillBonus = 0f;
    public float OnekillBonus
    {
        get
        {
            return onekillBonus;
        }
        set
        {
            onekillBonus = value;
        }
    }

    #endregion

    /// <summary>
    /// Checks if the HP should be handled
    /// by another component
    /// </summary>
    [SerializeField]
    bool dontCheckHP = false;

    /// <summary>
    /// HUD model of this object - principally a life bar
    /// </summary>
    [SerializeField]
    protected ObjectHUDAnimation objectLifeAnimation;

    #region PLAY_PAUSE_ANIMATION_CONTROL

    /// <summary>
    /// When false, Born, Die, the despawn coroutine, BecomeIdle and BroadcastEvent skip every
    /// animation, but actions still run. Die's wait then uses only destructionAfterDyingTime.
    /// </summary>
    protected bool playAnimation = true;
    public bool PlayAnimation
    {
        get
        {
            return playAnimation;
        }
        set
        {
            playAnimation = value;
        }
    }

    #endregion

    #region ACTIONS_HAVE

    /// <summary>
    /// List of ActionBase classes attached to this object - Basic actions
    /// </summary>
    protected List<ActionBase> cachedListOfActions;

    /// <summary>
    /// List of ActionBase classes attached to this object - Always doing actions
    /// </summary>
    protected List<ActionBase> cachedListOfAlwaysActions;

    /// <summary>
    /// List of animations for this object - includes attack gestures, specially attacks, etc' visually trackable gestures
    /// </summary>
    protected List<ObjectAnimation> cachedListOfAnimation;

    #endregion

    #region FRAMEWORK_MAJOR_FUNCTIONS

    /// <summary>
    /// Implementation for MonoBehaviour.Start
    /// </summary>
    private void Start()
    {
        Init();
    }

    /// <summary>
    /// Implementation for MonoBehaviour.Update
    /// </summary>
    private void Update()
    {
        // Start has already run Init, so the caches exist here. Once the actor is dying, its
        // ALWAYS actions stop and HP is not checked again during the despawn delay.
        if(isDying == false)
        {
            //Actions what called on always
            ProcessThingsDoneAlways();

            //Checks the move border
            CheckDeadzone();

            //Checks HP to call the Die()
            if (dontCheckHP == false) CheckHP();
        }
    }

    #region INIT

    /// <summary>
    /// Inits this actor
    /// </summary>
    public virtual void Init()
    {
        if (isInited) return;
        isInited = true;
        // Methods that read the caches without calling Init themselves (ProcessThingsDoneAlways,
        // BecomeIdle, BroadcastEvent, AbortActions, CooltimeDecrease) rely on Init or Reset having
        // run first.
        Reset();
    }

    /// <summary>
    /// Gets the actions from this gameobject for Die, Fire, Run, ...
    /// Should be called by controller
    /// </summary>
	public void Reset()
    {
        // Rebuilds both caches from the current children, so components added or removed since the
        // last call are picked up.
        RefreshAttachedActions();
        RefreshAttachedAnimation();
        currentHP = maxHP;
        // Clearing the flag lets a reused object run Update again and die again.
        isDying = false;
	}

    #endregion

    /// <summary>
    /// This will be called on every Update
    /// </summary>
    void ProcessThingsDoneAlways()
    {
        if (cachedListOfAlwaysActions.Count == 0) return;
        // ApplyAction is called each frame for each ALWAYS action, in the order
        // GetComponentsInChildren returned them.
        foreach (var action in cachedListOfAlwaysActions)
        {
            action.ApplyAction();
        }
    }

    /// <summary>
    /// Check is this is out of the deadzone, and removes this object in this case
    /// </summary>
    protected virtual void CheckDeadzone()
    {
        if (isImmortal) return;
        if (isDying == false)
        {
            // The X zone is checked first; if both zones are reached, the actor is still removed
            // only once. Setting isDying makes a later Die return without firing any dying
            // handlers.
            if (ObjectController.Instance.ReachedXDeadZone(this) == true)
            {
                ObjectController.Instance.RemoveObjectActor(this);
                isDying = true;
            }
            else if (ObjectController.Instance.ReachedYDeadZone(this) == true)
            {
                ObjectController.Instance.RemoveObjectActor(this);
                isDying = true;
            }
        }
    }

    //Checks the HP
    void CheckHP()
    {
        // Any value at or below zero triggers Die. With maxHP 0, Reset leaves currentHP at 0, so
        // the actor dies on its first Update unless dontCheckHP is set. Die sets isDying, so this
        // fires once per life.
        if (currentHP <= 0)
        {
            Die(EventTypeForAction.DYING_ATTACKED);
        }
    }

    #region ACTIONS

    /// <summary>
    /// Matches actions set.
    /// </summary>
    public void RefreshAttachedActions()
    {
        // By default GetComponentsInChildren includes this object's own components and skips
        // inactive children.
        cachedListOfActions = new List<ActionBase>(GetComponentsInChildren<ActionBase>());

        // The ALWAYS list is a subset of the full list, so the two are rebuilt together.
        cachedListOfAlwaysActions = new List<ActionBase>();  
        foreach (var action in cachedListOfActions)
        {
            if (action.EventType == EventTypeForAction.ALWAYS)
            {
                cachedListOfAlwaysActions.Add(action);
            }
        }             
    }

    /// <summary>
    /// Matches animation object set.
    /// </summary>
    public void RefreshAttachedAnimation()
    {
        cachedListOfAnimation = new List<ObjectAnimation>(GetComponentsInChildren<ObjectAnimation>());
    }
    #endregion

    #endregion

    #region TRIGGER_ACTIONS

    /// <summary>
    /// When this object spawned from PoolManager.
    /// </summary>
    private void OnSpawned()
    {
        Born();
    }

    /// <summary>
    /// When this object removed from PoolManager.
    /// </summary>
    private void OnDespawned()
    {
        // Restores HP and clears isDying for the pooled object's next life. The later Born calls
        // Init, which does nothing after its first call.
        Reset();        
    }

    /// <summary>
    /// Born event - will mostly stands after OnSpawned
    /// </summary>
    public void Born()
    {
        // Init matters only when Born runs before Start; otherwise it returns at once.
        Init();
        if (cachedListOfActions.Count != 0)
        {
            foreach (var action in cachedListOfActions)
            {
                if (action.EventType == EventTypeForAction.BORNING)
                {
                    action.ApplyAction();
                }
            }
        }
        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (var myAnimation in cachedListOfAnimation)
            {
                if (myAnimation.StartingEvent == EventTypeForAction.BORNING)
                {
                    myAnimation.StartAnimation();
                }
                // The stop check is separate from the start check, so an animation whose start and
                // stop events are both BORNING is started and then stopped in the same call.
                if (myAnimation.StopEvent == EventTypeForAction.BORNING)
                {
                    myAnimation.StopAnimation();
                }
            }
        }
        isDying = false; 
    }

    /// <summary>
    /// Die event
    /// </summary>
    public void Die(EventTypeForAction reason)
    {
        // Builds the caches if Die is called before Start.
        Init(); 
        // A repeated Die, or a Die after CheckDeadzone or DieWithOutEvents, returns here, so the
        // dying handlers run at most once per life.
        if (isDying) return;
                  
        if (cachedListOfActions.Count != 0)
        {
            foreach (var action in cachedListOfActions)
            {
                // DYING_ANYWAY actions run for every reason. Other actions run only when their
                // type equals reason and reason is one of the four dying types. For example,
                // Die(IDLE) runs only the DYING_ANYWAY actions.
                if (action.EventType == EventTypeForAction.DYING_ANYWAY)
                {
                    action.ApplyAction();
                }
                else if (reason == action.EventType && reason == EventTypeForAction.DYING_ATTACKED)
                {
                    action.ApplyAction();
                }
                else if (reason == action.EventType && reason == EventTypeForAction.DYING_BARRIER)
                {
                    action.ApplyAction();
                }
                else if ((reason == action.EventType && reason == EventTypeForAction.DYING_WALL) ||
                    (reason == action.EventType && reason == EventTypeForAction.DYING_FALL))
                {
                    action.ApplyAction();
                }
            }
        }
        // Tracks the largest CheckTimeLeft among the animations started below, read before
        // StartAnimation. With matching animations at 0.8 and 1.2 seconds, the wait is 1.2 plus
        // destructionAfterDyingTime. It stays 0 when nothing matches or playAnimation is false.
        float biggestAnimationTime = 0;
        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (var myAnimation in cachedListOfAnimation)
            {
                if (myAnimation.StartingEvent == EventTypeForAction.DYING_ANYWAY)
                {
                    biggestAnimationTime = Mathf.Max(biggestAnimationTime, myAnimation.CheckTimeLeft());
                    myAnimation.StartAnimation();
                }
                else if (reason == myAnimation.StartingEvent && reason == EventTypeForAction.DYING_ATTACKED)
                {
                    biggestAnimationTime = Mathf.Max(biggestAnimationTime, myAnimation.CheckTimeLeft());
                    myAnimation.StartAnimation();
                }
                else if (reason == myAnimation.StartingEvent && reason == EventTypeForAction.DYING_BARRIER)
                {
                    biggestAnimationTime = Mathf.Max(biggestAnimationTime, myAnimation.CheckTimeLeft());
                    myAnimation.StartAnimation();
                }
                else if ((reason == myAnimation.StartingEvent && reason == EventTypeForAction.DYING_WALL) ||
                    (reason == myAnimation.StartingEvent && reason == EventTypeForAction.DYING_FALL))
                {
                    biggestAnimationTime = Mathf.Max(biggestAnimationTime, myAnimation.CheckTimeLeft());
                    myAnimation.StartAnimation();
                }


                // Stopping follows the same matching rules as starting but is checked separately,
                // so one animation can be both started and stopped in this pass.
                if (myAnimation.StopEvent == EventTypeForAction.DYING_ANYWAY)
                {
                    myAnimation.StopAnimation();
                }
                else if (reason == myAnimation.StopEvent && reason == EventTypeForAction.DYING_ATTACKED)
                {                    
                    myAnimation.StopAnimation();
                }
                else if (reason == myAnimation.StopEvent && reason == EventTypeForAction.DYING_BARRIER)
                {                    
                    myAnimation.StopAnimation();
                }
                else if ((reason == myAnimation.StopEvent && reason == EventTypeForAction.DYING_WALL) ||
                    (reason == myAnimation.StopEvent && reason == EventTypeForAction.DYING_FALL))
                {
                    myAnimation.StopAnimation();
                }

            }
        }
        isDying = true;
        // isDying is set before the coroutine starts, so Update stops from the next frame while
        // the handlers play out.
        DespawnAfter(biggestAnimationTime + destructionAfterDyingTime);        
    }

    /// <summary>
    /// Removes the actor at once through ObjectController. No dying actions or animations run and
    /// there is no delay; isDying then blocks a later Die.
    /// </summary>
    public void DieWithOutEvents()
    {
        Init();
        if (isDying) return;
        isDying = true;
        ObjectController.Instance.RemoveObjectActor(this);                 
    }

    void DespawnAfter(float after)
    {
        // The coroutine belongs to this component, so deactivating or destroying the GameObject
        // before it finishes stops it, and the removal below never happens.
        StartCoroutine(DespawnAfterCoroutine(after));
    }

    System.Collections.IEnumerator DespawnAfterCoroutine(float after)
    {
        // WaitForSeconds uses scaled time, so a timeScale of 0 holds the despawn.
        yield return new WaitForSeconds(after);
        if (cachedListOfActions.Count != 0)
        {
            foreach (var action in cachedListOfActions)
            {
                if (action.EventType == EventTypeForAction.WILL_BE_DESPAWNED)
                {
                    action.ApplyAction();
                }
            }
        }
        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (var myAnimation in cachedListOfAnimation)
            {
                if (myAnimation.StartingEvent == EventTypeForAction.WILL_BE_DESPAWNED)
                {
                    myAnimation.StartAnimation();
                }
                if (myAnimation.StopEvent == EventTypeForAction.WILL_BE_DESPAWNED)
                {
                    myAnimation.StopAnimation();
                }
            }
        }

        // The two end-of-frame waits give the WILL_BE_DESPAWNED handlers two frames before
        // removal.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // CheckDeadzone and DieWithOutEvents also remove the actor through this same
        // ObjectController call.
        ObjectController.Instance.RemoveObjectActor(this);
    }

    public void BecomeIdle()
    {
        if (isDying) return;
        if (cachedListOfActions.Count != 0)
        {
            foreach (var action in cachedListOfActions)
            {
                if (action.EventType == EventTypeForAction.IDLE)
                {
                    action.ApplyAction();
                }                
            }
        }
        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (var myAnimation in cachedListOfAnimation)
            {
                if (myAnimation.StartingEvent == EventTypeForAction.IDLE)
                {
                    myAnimation.StartAnimation();
                }
                if (myAnimation.StopEvent == EventTypeForAction.IDLE)
                {
                    myAnimation.StopAnimation();
                }
            }
        }
    }

    public void BroadcastEvent(EventTypeForAction what, bool sendEvenAfterDeath)
    {
        // With sendEvenAfterDeath true, handlers run even during the despawn delay. Any event type
        // matches directly, including the dying types: BroadcastEvent(DYING_ATTACKED, false) runs
        // those actions but does not set isDying or schedule a despawn.
        if (!sendEvenAfterDeath && isDying) return;
        if (cachedListOfActions.Count != 0)
        {
            foreach (var action in cachedListOfActions)
            {
                if (action.EventType == what)
                {
                    action.ApplyAction();
                }
            }
        }
        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (var myAnimation in cachedListOfAnimation)
            {
                if (myAnimation.StartingEvent == what)
                {
                    myAnimation.StartAnimation();
                }
                if (myAnimation.StopEvent == what)
                {
                    myAnimation.StopAnimation();
                }
            }
        }        
    }

    public void AbortActions()
    {
        // Calls AbortApplying on every cached action, whatever its event type and whether or not
        // the actor is dying.
        foreach (var action in cachedListOfActions)
        {
            action.AbortApplying();
        }
    }

    public void CooltimeDecrease(bool isDecrease)
    {
        if (cachedListOfActions.Count != 0)
        {
            foreach (var action in cachedListOfActions)
            {
                if (action.EventType == EventTypeForAction.ATTACKING)
                {
                    // Only ATTACKING actions get the flag. It is stored on the action components,
                    // so it stays after Reset as long as the same components are still children.
                    action.IsCooltimeDecrease = isDecrease;
                }
            }
        }
    }
    #endregion
}
