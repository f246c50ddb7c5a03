/*
 * Damages each interactive actor whose collider lies within radius of this object, filtered by the
 * owner's interactable layer mask. Damage is the inherited damage value times a step multiplier.
 * Init sets that multiplier to 1, or to 0 under a story restriction, and LoadSettings may set it
 * from the Step option. LoadSettings also rebuilds the stronger-against and kill-bonus lists from
 * the slot's usable options and active party bonuses.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Telreto.FxR;

public class ActionSpashDamage : ActionGiveDamage
{
	[SerializeField]
	private float radius;

	/// <summary>
	/// Created lazily by the property, so reads before Init still return 1.
	/// </summary>
	private SecureFloat stepDamageMultiplier;

	private float StepDamageMultiplier
	{
		get
		{
			if ( stepDamageMultiplier == null )
			{
				stepDamageMultiplier = new SecureFloat( 1f );
			}
			return stepDamageMultiplier.Value;
		}

		set
		{
			if ( stepDamageMultiplier == null )
			{
				stepDamageMultiplier = new SecureFloat( value );
			}
			else
			{
				stepDamageMultiplier.Value = value;
			}
		}
	}

	protected override void Init()
	{
		if ( isInited == true )
		{
			return;
		}

		// A story restriction on the Step option zeroes the splash damage.
		StepDamageMultiplier = 1f;
		if ( ModelManager.Instance.SettingStorage.StoryModeActive &&
			ModelManager.Instance.StoryStorage.IsActiveRestrictionType( IngameRestrictionType.Option, "Step" ) )
		{
			StepDamageMultiplier = 0f;
		}

		base.Init();
	}

	protected override void ProcessApplying()
	{
		// Only interactive owners can splash, because their layer mask selects what is hit.
		ObjectActorInteractive owner = ownerActor as ObjectActorInteractive;
		if( owner == null )
		{
			return;
		}

		Vector2 knockBackSize;
		knockBackSize = new Vector2();

		if(IsSuperKnockBack)
		{
			knockBackSize = superKnockBackDegree;
		}
		else
		{
			knockBackSize = knockBackDegree;
		}

		// Unlike the base class, there is no per-target memory, critical roll, speed scaling of
		// knockback or layer check here, and each hit is non-critical.
		Collider2D[] itemsNearby = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), radius, owner.LayerMaskInteractable.value);
		foreach (Collider2D colliderNear in itemsNearby)
		{
			ObjectActorInteractive actor = colliderNear.GetComponentInChildren<ObjectActorInteractive>();
			if (actor != null)
			{
				// The teleport phase passes -1 as in the base class; otherwise, e.g., damage 40
				// with a 0.5 step multiplier deals 20.
				if (PhaseController.Instance.CurrentGamePhase == GamePhase.TELEPORT)
					actor.OnAttacked(-1, false, strongerAgainstList, killBonusList, knockBackSize);
				else
					actor.OnAttacked(damage.Value * StepDamageMultiplier, false, strongerAgainstList, killBonusList, knockBackSize);
			}
		}

		base.ProcessApplying();
	}

	#region LOAD_INVOKE
	public override void LoadSettings(SlotToActor slotToActor)
	{
		// Base LoadSettings runs first and sets damage and critical from the slot.
		base.LoadSettings(slotToActor);
		if (slotToActor != null)
		{
			// clear
			strongerAgainstList.Clear();
			killBonusList.Clear();

			// make effect list
			List<string> effectList = new List<string>();
			OptionStorage optionStorage = ModelManager.Instance.OptionStorage;
			if (slotToActor != null)
			{
				// option
				List<string> usableOption = optionStorage.UsableOptionList(slotToActor.SlotModelToUse.ActorModel, slotToActor.SlotModelToUse.WeaponModel);
				foreach (var option in usableOption)
				{
					// In story mode a restricted option is dropped, and all others get the Option_
					// prefix.
					if ( ModelManager.Instance.SettingStorage.StoryModeActive )
					{
						if ( ModelManager.Instance.StoryStorage.IsActiveRestrictionType( IngameRestrictionType.Option, option ) )
						{
							Debug.Log( "Block!" + option );
							continue;
						}
						else
						{
							effectList.Add("Option_" + option);
						}
					}
					else
					{
						effectList.Add("Option_" + option);
					}
				}
			}

			// parse effect list
			foreach (var effect in effectList)
			{
				// Matching uses Contains on the prefixed name, and each effect goes to at most one
				// branch.
				if (effect.Contains("Option_Pickpocket"))
				{
					if (optionStorage.IsValidOption(effect))
					{
						// Pickpocket adds a Ruby kill bonus whose amount is the option value
						// truncated to an int.
						NameIntPair killBonus = new NameIntPair();
						killBonus.name = "Ruby";
						killBonus.value = (int)optionStorage.GetInfo(effect).OptionValue;
						killBonusList.Add(killBonus);
					}
				}
                else if (effect.Contains("Option_Minion")
					|| effect.Contains("Option_Slime")
					|| effect.Contains("Option_Multileg")
					|| effect.Contains("Option_Champion"))
				{
					// Duplicates are skipped so each enemy type appears once.
					if( strongerAgainstList.Contains( effect ) == false )
					{
						strongerAgainstList.Add( effect );
					}
				}
                else if (effect.Contains("Option_Step"))
				{
					if (optionStorage.IsValidOption(effect))
					{
						// A valid Step option replaces the multiplier that Init chose.
						StepDamageMultiplier = optionStorage.GetInfo(effect).OptionValue;
					}
				}
			}

			// pary effect
			if (ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllMinion))
			{
                // Active party bonuses add their enemy type even without the option, still without
                // duplicates.
                if( strongerAgainstList.Contains( "Option_Minion" ) == false )
                {
                    strongerAgainstList.Add("Option_Minion" );
                }
			}
			if (ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllSlime))
			{
                if( strongerAgainstList.Contains( "Option_Slime" ) == false )
                {
                    strongerAgainstList.Add("Option_Slime" );
                }
			}
			if (ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllMultileg))
			{
				if( strongerAgainstList.Contains( "Option_Multileg" ) == false )
				{
					strongerAgainstList.Add("Option_Multileg" );
				}
			}
			if (ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllChampion))
			{
				if( strongerAgainstList.Contains( "Option_Champion" ) == false )
				{
					strongerAgainstList.Add("Option_Champion" );
				}
			}
		}
	}
	#endregion // LOAD_INVOKE
}
