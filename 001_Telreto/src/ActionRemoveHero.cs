/*
 * Removes a hero from the party with a configurable death reason. While the hero is invisible
 * nothing happens, not even the base apply.
 */
using UnityEngine;

public class ActionRemoveHero : ActionBase
{
    [SerializeField]
    private bool DontSendAttackedIfNotBerserk;
    [SerializeField]
    private EventTypeForAction overrideDieReason = EventTypeForAction.DYING_ATTACKED;

    protected override void ProcessApplying()
    {
		if (HeroController.Instance.HeroEffect.IsInvisible == false)
		{
			// The owner is also attacked, unless the flag is set and the hero is neither berserk
			// nor shielded.
			if (DontSendAttackedIfNotBerserk == false || HeroController.Instance.HeroEffect.IsBerserk == true || HeroController.Instance.HeroEffect.IsShield == true)
			{
				if (ownerActor != null)
				{
					ObjectActorInteractive actorInteractive = ownerActor as ObjectActorInteractive;
					Vector2 defaultKnockBackSize = new Vector2(10, 30);

					if (actorInteractive != null)
					{
						actorInteractive.OnAttacked(-1f, false, null, null, defaultKnockBackSize);
					}
				}
			}

			HeroController.Instance.KillFromParty(overrideDieReason);
			
			base.ProcessApplying();
		}
    }
}
