/*
 * Makes the owner react as if attacked, calling OnAttacked with fixed arguments and a fixed
 * rebound velocity when the owner is interactive.
 */
using UnityEngine;

public class ActionAttackedByHero : ActionBase {

    [SerializeField]
    EventTypeForAction overrideDieReason = EventTypeForAction.DYING_ATTACKED;

    protected override void ProcessApplying() {
        Debug.Log("Attacked By Hero");
        if(ownerActor != null) {
            // Owners that are not ObjectActorInteractive are skipped without notice, but base
            // processing still runs.
            ObjectActorInteractive ownerInteractive = ownerActor as ObjectActorInteractive;
            Vector2 reboundingVelocity = new Vector2(10, 30);
            if(ownerInteractive != null) {
                ownerInteractive.OnAttacked(-1, false, null, null, reboundingVelocity);
            }
        }
        

        base.ProcessApplying();
    }
}
