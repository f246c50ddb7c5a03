/*
 * Makes a hit's effect depend on two flags. With neither flag set, the full base hit handling
 * runs. With useOwnKnockback alone, the base handling runs with a zero push, and that base call
 * still reaches OnKnockBack, which sets the physics speed to zero. With useOwnDieCondition set,
 * only the ATTACKED and critical hooks run, so HP, score and gold stay untouched, and knockback is
 * applied only when useOwnKnockback is off.
 */
using System.Collections.Generic;

using UnityEngine;

using Telreto.FxR;

public class ObjectActorInvincible : ObjectActorInteractive
{
    public bool useOwnKnockback;
    public bool useOwnDieCondition;

	public override void OnAttacked(float damage, bool isCritical, List<string> strongerAgainst, List<NameIntPair> bonusWhenKilled, Vector2 knockBackDegree)
    {
        if (isDying == true)
            return;

        if (useOwnKnockback == false && useOwnDieCondition == false)
        {
            base.OnAttacked(damage, isCritical, strongerAgainst, bonusWhenKilled, knockBackDegree);
        }
        else if (useOwnKnockback == true && useOwnDieCondition == false)
        {
            base.OnAttacked(damage, isCritical, strongerAgainst, bonusWhenKilled, Vector2.zero);
        }
        else
        {
            // With useOwnDieCondition set, this branch repeats only the hook dispatch from the
            // base class. No damage is dealt, so the actor cannot die from the hit.
            if (cachedListOfActions.Count != 0)
            {
                foreach (ActionBase a in cachedListOfActions)
                {
                    if (a.EventType == EventTypeForAction.ATTACKED)
                    {
                        a.ApplyAction();
                    }

                    if (a.EventType == EventTypeForAction.ATTACKED_CRITICAL && isCritical)
                    {
                        a.ApplyAction();
                    }
                }
            }

            if (cachedListOfAnimation.Count != 0 && playAnimation)
            {
                foreach (ObjectAnimation o in cachedListOfAnimation)
                {
                    if (o.StartingEvent == EventTypeForAction.ATTACKED)
                    {
                        o.StartAnimation();
                    }

                    if (o.StopEvent == EventTypeForAction.ATTACKED)
                    {
                        o.StopAnimation();
                    }

                    if (o.StartingEvent == EventTypeForAction.ATTACKED_CRITICAL && isCritical)
                    {
                        o.StartAnimation();
                    }

                    if (o.StopEvent == EventTypeForAction.ATTACKED_CRITICAL && isCritical)
                    {
                        o.StopAnimation();
                    }
                }
            }

            if (useOwnKnockback == false && useOwnDieCondition == true)
            {
                OnKnockBack(knockBackDegree);
            }
        }
    }
}
