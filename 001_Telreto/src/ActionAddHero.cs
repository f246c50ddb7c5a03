/*
 * Runs the hero resurrection effect through HeroController, kills the owning actor, then finishes
 * through the base class.
 */
using UnityEngine;
using Telreto.FxR;

public class ActionAddHero : ActionBase {

    protected override void ProcessApplying()
    {
        HeroController.Instance.HeroEffect.ProcessResurrection(false);
        
        if (ownerActor != null)
        {
            ownerActor.Die(EventTypeForAction.DYING_ANYWAY);
        }
        base.ProcessApplying();
    }
}
