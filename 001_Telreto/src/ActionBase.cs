/*
 * Runs a reusable action through ready, applying and cooling states using coroutines. ApplyAction
 * checks the state flags and the target's position rule. ProcessApplyingAfter marks the action
 * applying and, after an optional delay and a global setting check, calls the virtual
 * ProcessApplying, which subclasses override and finish by calling the base to chain a sub-action
 * and sub-animation. After applyingTime the action stops, calls ProcessStopping and cools for
 * cooltime before it is ready again. Init runs once and is called lazily from properties and entry
 * points, so members work before Start.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR;

public class ActionBase : MonoBehaviour {
    [SerializeField]
    bool isDebug;
    [SerializeField]
    protected ObjectActor ownerActor;
    [SerializeField]
    protected ActionBase subAction;
    [SerializeField]
    protected ObjectBoneAnimation subAnimation;
    [SerializeField]
    protected ObjectActorInteractive targetActor;
    /// <summary>
    /// Target y minus owner y, taken when ApplyAction receives a target; e.g. a target at 3 and an
    /// owner at 1 give 2, and 0 is used when there is no owner.
    /// </summary>
    protected float relativeYWithTargetActor = 0;
    [SerializeField]
    protected ObjectPhysics targetPhysics;

    /// <summary>
    /// With a setting carrier, ProcessApplying runs only when the setting's value differs from this
    /// flag: false runs it when the setting is on, true runs it when the setting is off.
    /// </summary>
    [SerializeField]
    bool checkSettingIfNot;
    [SerializeField]
    string globalSettingToCheck = string.Empty;
    BoolCarrier globalSettingBoolCarrier;

    [SerializeField]
    private bool isAvail = true;
    [SerializeField]
    private EventTypeForAction eventType;
    [SerializeField]
    protected EventTargetRelativePosition requiredTargetPosition;

    bool isApplying;
    bool isCooling;
    [SerializeField]
    float applyingTime;
    float timeSinceApplying;
    [SerializeField]
    float delayBeforeApplying = 0;
    /// <summary>
    /// cooltime is the effective cooldown; originalCooltime is the unscaled value the CoolTime
    /// setter keeps for restoring after a decrease. Both are created in Init.
    /// </summary>
    SecureFloat cooltime;
    SecureFloat originalCooltime;
    bool isCooltimeDecreaseOn = false; 

    /// <summary>
    /// Counts up during cooldown, and is zeroed when an applying countdown starts and when cooling
    /// ends.
    /// </summary>
    [SerializeField]
    float timeSinceStopped;

    /// <summary>
    /// When set, the action starts cooling for the full cooltime on spawn instead of being ready.
    /// </summary>
    [SerializeField]
    bool shouldStartWithCooling;

    /// <summary>
    /// Blocks ApplyAction while the target physics is following, except for ATTACKING actions.
    /// </summary>
    [SerializeField]
    protected bool disableWhenFollowing;

    protected bool isInited;

    public ObjectActor OwnerActor {
        get {
            return ownerActor;
        }
    }

    public ObjectActorInteractive TargetActor {
        get {
            return targetActor;
        }
        set {
            targetActor = value;
        }
    }

    public ObjectPhysics TargetPhysics {
        get {
            return targetPhysics;
        }
    }

    public EventTypeForAction EventType {
        get {
            return eventType;
        }
    }

    public bool IsAvail {
        get {
            return isAvail;
        }
        set {
            isAvail = value;
        }
    }
    public bool IsApplying {
        get {
            return isApplying;
        }
    }

    public bool IsCooling {
        get {
            return isCooling;
        }
    }

    public float TimeSinceApplying {
        get {
            return timeSinceApplying;
        }
    }

    /// <summary>
    /// Progress of the applying phase, e.g. 0.5 after 1 of 2 seconds; a zero applyingTime reports
    /// 1.
    /// </summary>
    public float ApplyingCompleted {
        get {
            if(applyingTime == 0) {
                return 1f;
            }
            return timeSinceApplying / applyingTime;
        }
    }

    public float DelayBeforeApplying {
        get {
            return delayBeforeApplying;
        }
        set {
            delayBeforeApplying = value;
        }
    }

    public float CoolTime {
        get {
            Init();
            return cooltime.Value;
        }
        // Stores the raw value and derives the effective one: with the hero's cooltime decrease
        // option on, the value is multiplied by the party CooltimeDecrease bonus; otherwise it is
        // copied.
        set {
            Init();
            originalCooltime.Value = value;

            if(HeroController.Instance.HeroEffect.IsCooltimeDecreaseOption) {
                cooltime.Value = originalCooltime.Value * ModelManager.Instance.PartyStorage.Multiplied(PartyStorage.PartyBonusType.CooltimeDecrease);
            } else {
                cooltime.Value = originalCooltime.Value;
            }
        }
    }

    public bool IsCooltimeDecrease {
        // Setting true halves the current cooldown once, and repeated true values are ignored
        // through the flag; setting false resets through CoolTime, which reapplies the party
        // bonus. E.g. 4 s with no option goes to 2 s and back to 4 s.
        set {
            Init();
            if(!isCooltimeDecreaseOn && value) {
                isCooltimeDecreaseOn = true;
                cooltime.Value *= 0.5f;
            }
            if(!value) {
                isCooltimeDecreaseOn = false;
                CoolTime = originalCooltime.Value;
            }           
        }
    }

    public float TimeSinceStopped {
        get {
            return timeSinceStopped;
        }
    }
    public float CoolCompleted {
        get {
            Init();
            // A zero cooldown reads as complete; otherwise this is the fraction of the current
            // cooltime elapsed since stopping.
            if(cooltime.Value == 0) {
                return 1f;
            }
            return timeSinceStopped / cooltime.Value;
        }
    }

    /// <summary>
    /// Subclasses do their own work and then call this, so the sub-action and sub-animation follow
    /// the subclass effect; a subclass that does not call it skips the chain.
    /// </summary>
    protected virtual void ProcessApplying() {
        if(subAction != null) {
            subAction.ApplyAction();
        }

        if(subAnimation != null) {
            subAnimation.StartAnimation();
        }
    }

    protected virtual void ProcessStopping() {

    }

    public virtual void LoadSettings(SlotToActor slotToActor) {

    }

    void Start() {
        Init();
    }

    /// <summary>
    /// Guarded by isInited so the many lazy calls do the setup only once; the Reset call below
    /// re-enters Init, which returns here at once.
    /// </summary>
    protected virtual void Init() {
        if(isInited) {
            return;
        }

        isInited = true;

        cooltime = new SecureFloat(0f);
        originalCooltime = new SecureFloat(0f);
        Reset();

        // In story mode with the Spike option restriction active, an action bound to Option_Spike
        // drops its setting, so no carrier is fetched and the setting check never suppresses it.
        if(ModelManager.Instance.SettingStorage.StoryModeActive) {
           if(ModelManager.Instance.StoryStorage.IsActiveRestrictionType(IngameRestrictionType.Option, "Spike")) {
                if(globalSettingToCheck == "Option_Spike") {
                    globalSettingToCheck = null;
                }
            }
        }
        if(globalSettingToCheck != null) {
            globalSettingBoolCarrier = SettingController.Instance.GetBoolCarrierWithName(globalSettingToCheck);
        }

        // Owner and physics fall back to components on the same GameObject when not assigned.
        if(ownerActor == null) {
            ownerActor = GetComponent<ObjectActor>();
        }
        if(targetPhysics == null) {
            targetPhysics = GetComponent<ObjectPhysics>();
        }
    }

    void OnDespawned() {
        Reset();
    }

    /// <summary>
    /// Init runs before Reset so the cooldown values exist; with shouldStartWithCooling the action
    /// is marked cooling and counts down the current cooltime.
    /// </summary>
    void OnSpawned() {
        Init();
        Reset();
        if(shouldStartWithCooling) {
            isCooling = true;
            StopCoolingAfter(cooltime.Value);
        } else {
            isCooling = false;
        }
    }

    protected virtual void Reset() {
        Init();        
        timeSinceApplying = 0;
        timeSinceStopped = 0;
        isApplying = false;
        isCooling = false;
    }

    public void ApplyAction() {
        ApplyAction(null);
    }

    /// <summary>
    /// Returns without effect while applying, cooling or unavailable, so triggers during an
    /// application or cooldown are dropped.
    /// </summary>
    public void ApplyAction(ObjectActorInteractive target) {
        Init();
        if(isApplying || isCooling || !isAvail) {
            return;
        }

        if(disableWhenFollowing && targetPhysics != null && targetPhysics.IsFollowing && eventType != EventTypeForAction.ATTACKING) {
            return;
        }

        // The target and relative y are stored before the position checks, so they stay set even
        // if the check below rejects this call.
        if(target != null) {
            targetActor = target;
            if(ownerActor != null) {
                relativeYWithTargetActor = targetActor.transform.position.y - ownerActor.transform.position.y;
            } else {
                relativeYWithTargetActor = 0;
            }
        }



        // The applying state is set in ProcessApplyingAfter, so a target that fails the position
        // checks leaves the action ready.
        if(target == null) {
            // Without a target, no position rule is checked.
            ProcessApplyingAfter(delayBeforeApplying);
        } else {
            switch(requiredTargetPosition) {
                case EventTargetRelativePosition.DONTCARE:
                    ProcessApplyingAfter(delayBeforeApplying);
                    break;
                case EventTargetRelativePosition.ON_GROUND:
                    if(targetActor != null) {
                        ObjectPhysics physics = targetActor.GetComponent<ObjectPhysics>();
                        if(physics != null && physics.IsOnGround) {
                            ProcessApplyingAfter(delayBeforeApplying);
                        }
                    }
                    break;
                case EventTargetRelativePosition.NOT_ON_GROUND:
                    if(targetActor != null) {
                        ObjectPhysics physics = targetActor.GetComponent<ObjectPhysics>();
                        if(physics != null && !physics.IsOnGround) {
                            ProcessApplyingAfter(delayBeforeApplying);
                        }
                    }
                    break;
                case EventTargetRelativePosition.NOT_RISING:
                    if(targetActor != null) {
                        ObjectPhysics physics = targetActor.GetComponent<ObjectPhysics>();
                        if(physics != null && physics.YSpeed <= 0) {
                            ProcessApplyingAfter(delayBeforeApplying);
                        }
                    }
                    break;
                case EventTargetRelativePosition.RISING:
                    if(targetActor != null) {
                        ObjectPhysics physics = targetActor.GetComponent<ObjectPhysics>();
                        if(physics != null && physics.YSpeed > 0) {
                            ProcessApplyingAfter(delayBeforeApplying);
                        }
                    }
                    break;
                case EventTargetRelativePosition.BELOW_THAN_OWNER:
                    if(targetActor != null) {
                        // Compares the world y of target and owner directly; SAME_AS_OWNER below
                        // needs exactly equal y values.
                        if(targetActor.transform.position.y < ownerActor.transform.position.y) {
                            ProcessApplyingAfter(delayBeforeApplying);
                        }
                    }
                    break;
                case EventTargetRelativePosition.SAME_AS_OWNER:
                    if(targetActor != null) {
                        if(targetActor.transform.position.y == ownerActor.transform.position.y) {
                            ProcessApplyingAfter(delayBeforeApplying);
                        }
                    }
                    break;
                case EventTargetRelativePosition.UPPER_THAN_OWNER:
                    if(targetActor != null) {
                        if(targetActor.transform.position.y > ownerActor.transform.position.y) {
                            ProcessApplyingAfter(delayBeforeApplying);
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Setting applying first makes ApplyAction reject further calls during the delay; a zero delay
    /// runs the effect within the same call.
    /// </summary>
    void ProcessApplyingAfter(float after) {
        isApplying = true;
        isCooling = false;
        if(after == 0) {
            // Even when the setting suppresses ProcessApplying, the stop and cooldown still
            // follow, so the action still enters cooldown.
            if(globalSettingBoolCarrier != null && ((!globalSettingBoolCarrier.value && !checkSettingIfNot) || (globalSettingBoolCarrier.value && checkSettingIfNot))) {
                // 설정에 의해 무시
            } else {
                ProcessApplying();
            }
            StopApplyingAfter(applyingTime);
        } else {
            // Started by name so that AbortApplying can stop it by the same name.
            StartCoroutine("ProcessApplyingAfterCoroutine", after);
        }
    }

    IEnumerator ProcessApplyingAfterCoroutine(float after) {
        yield return new WaitForSeconds(after);
        if(globalSettingBoolCarrier != null && ((!globalSettingBoolCarrier.value && !checkSettingIfNot) || (globalSettingBoolCarrier.value && checkSettingIfNot))) {
            // 설정에 의해 무시
        } else {
            ProcessApplying();
        }
        StopApplyingAfter(applyingTime);
    }

    /// <summary>
    /// Calls this when the action has to be stopped but not cooltime
    /// </summary>
    public void AbortApplying() {
        // Only the delayed-start coroutine is stopped; a stop or cooldown countdown already
        // running continues and later moves the action to cooling.
        StopCoroutine("ProcessApplyingAfterCoroutine");
        isApplying = false;
    }

    void StopApplyingAfter(float after) {
        // When the action is unavailable, no stop is scheduled, and isApplying stays set until
        // Reset or AbortApplying clears it.
        if (!isAvail)
            return;

        if(after == 0) {
            StopApplying();            
        } else {
            // The coroutine counts against applyingTime itself rather than its argument.
            StartCoroutine(StopApplyingAfterCoroutine(after));
        }
    }

    IEnumerator StopApplyingAfterCoroutine(float after) {
        timeSinceStopped = 0f;
        timeSinceApplying = 0f;

        // Counts up from timeSinceApplying, which starts from zero on every run.
        while(timeSinceApplying < applyingTime) {
            timeSinceApplying += Time.deltaTime;
            yield return 1;
        }
        StopApplying();
    }

    void StopApplying() {
        isApplying = false;
        isCooling = true;
        ProcessStopping();
        // Ends cooling at once if cooltime has not been created yet.
        if(cooltime != null) {
            StopCoolingAfter(cooltime.Value);
        } else {
            StopCoolingAfter(0);
        }
    }

    void StopCoolingAfter(float after) {
        if(after == 0) {
            StopCooling();
        } else {
            StartCoroutine(StopCoolingAfterCoroutine(after));
        }
    }

    IEnumerator StopCoolingAfterCoroutine(float after) {

        timeSinceStopped = 0f;

        // cooltime.Value is read every frame, so a CoolTime change during cooldown takes effect at
        // once.
        while(timeSinceStopped < cooltime.Value) {
            timeSinceStopped += Time.deltaTime;
            yield return 1;
        }
        StopCooling();
    }

    /// <summary>
    /// Returns the action to ready by clearing both state flags and the cooldown timer.
    /// </summary>
    void StopCooling() {
        isApplying = false;
        isCooling = false;
        timeSinceStopped = 0;
    }
}
