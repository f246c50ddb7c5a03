/*
 * Sets up and fires attack actors for a hero slot. LoadSettings reads the slot's weapon and actor
 * values into the prefab name, damage, critical and cooldown, plus a lifetime, speed and collision
 * size that depend on the attack type. It then calls ApplyLocalOption, which resets the option
 * state and rebuilds it from the usable options and party bonuses. When the action fires,
 * ProcessApplying swaps in the first-position multishot and burst counts and the vanguard flag.
 * Each spawned actor then has these values written into its ActionGiveDamage components, collision
 * bound and particle before the base class applies lifetime and follow settings.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR;

public class ActionAddAttackActor : ActionAddActor
{
	[SerializeField]
	bool shouldConsiderBoneAnimation;

	[SerializeField]
	ObjectBoneSystem boneSystem;

    SecureInt damageOfAttack;
    /// <summary>
    /// Creates its wrapper with 0 on the first get or set, so the property never reads through a
    /// null field.
    /// </summary>
    public int DamageOfAttack
    {
        get
        {
            if(damageOfAttack == null)
            {
                damageOfAttack = new SecureInt(0);
            }
            return damageOfAttack.Value;
        } 
        set
        {
            if (damageOfAttack == null)
            {
                damageOfAttack = new SecureInt(0);
            }
            damageOfAttack.Value = value;
        } 
    }

    SecureFloat critical;
    public float Critical { 
        get
        {
            if (critical == null)
            {
                critical = new SecureFloat(0f);
            }
            return critical.Value;
        } 
        set
        {
            if (critical == null)
            {
                critical = new SecureFloat(0f);
            }
            critical.Value = value;
        }
    }

    /// <summary>
    /// Used in place of multishotAmount and burstAmount only when the owner is the first hero.
    /// ResetValue sets them to 1 and 0.
    /// </summary>
    [SerializeField]
    SecureInt multishotOverrideWhenFirstPosition;

    [SerializeField]
    SecureInt burstOverrideWhenFirstPosition;

    [SerializeField]
    bool isPenetrating;

    [SerializeField]
    int barrierOptionLevel;
    
    [SerializeField]
    bool isSuperKnockBack;

    [SerializeField]
    bool isVanguard;
    /// <summary>
    /// checkVanguard records that the option is present. isVanguard is decided each time the action
    /// fires, in ProcessApplying.
    /// </summary>
    bool checkVanguard;
    
    [SerializeField]
    SecureFloat comboDamageRatio;

    [SerializeField]
    SecureFloat oneTurnKillChance;

    [SerializeField]
    SecureInt optionCriticalMultiplier;
    
    [SerializeField]
    string isAtrrubute;
    
    [SerializeField]
    List<string> strongerAgainstList = new List<string>();

    [SerializeField]
    List<NameIntPair> killBonusList = new List<NameIntPair>();

    /// <summary>
    /// Collision size and alignment chosen per attack type in LoadSettings and passed on to
    /// SetCollisionBound.
    /// </summary>
    Vector2 collisionScale = new Vector2(0f, 0f);
    bool isRightAlign = true;

    public override void LoadSettings(Telreto.FxR.SlotToActor slotToActor)
    {
        base.LoadSettings(slotToActor);

        if (slotToActor != null)
        {
            string attackPrefabName = slotToActor.GetDictionaryString("Weapon/PrefabName");

            // A missing or empty weapon prefab name keeps the serialized targetPrefabName. The
            // same rule holds for the attack effect name below.
            if (attackPrefabName != null && attackPrefabName!=string.Empty)
            {
                targetPrefabName = attackPrefabName;
            }
            string attackAdditionalPrefabName = slotToActor.GetDictionaryString("Weapon/AttackEffectName");

            if ( attackAdditionalPrefabName != null && attackAdditionalPrefabName != string.Empty)
            {
                additionalVisualPath = attackAdditionalPrefabName;
            }

            float actorAttack = slotToActor.GetDictionaryFloat("Actor+Weapon/Attack");
            // Speed is divided by 100. Cooltime 2 with speed 50 gives 2 / 0.5 = 4. The clamp keeps
            // the result within 0.3 to 100, and a speed of 0 gives infinity, which clamps to 100.
            float actorSpeed = slotToActor.GetDictionaryFloat("Actor/Speed") / 100f;
            DamageOfAttack = (int)actorAttack;

            float weaponCooltime = slotToActor.GetDictionaryFloat("Weapon/Cooltime");
            float coolTimeConsiderSpeed = weaponCooltime / actorSpeed;
            CoolTime = Mathf.Clamp(coolTimeConsiderSpeed, 0.3f, 100f);

            float weaponCritical = slotToActor.GetDictionaryFloat("Weapon/Critical");
            Critical = weaponCritical;

            float weaponAttackRange = slotToActor.GetDictionaryFloat("Weapon/Range");
            float weaponAttackRangeY = slotToActor.GetDictionaryFloat("Weapon/Range_Y");
			
            // The party range bonus scales only the x range. Range_Y stays as read.
            if (ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.RangeIncrease))
            {
                weaponAttackRange *= ModelManager.Instance.PartyStorage.Multiplied(PartyStorage.PartyBonusType.RangeIncrease);
            }

            // Each branch replaces speedModifiers with a new list, dropping any serialized
            // modifiers, and sets life, collision size and alignment for its attack type.
            if (targetPrefabName == "Attack_Gravity")
            {

                List<Vector2> speedModifiersForTown = new List<Vector2>();
                speedModifiersForTown.Clear();
                life = 1f;
                // A range of 5 gives a speed of (5 / 1 * 4, 1 * 5 * 4) = (20, 20).
                speedModifiersForTown.Add(new Vector2(weaponAttackRange / life *4f, life * 5f * 4f));
                speedModifiers = speedModifiersForTown;
                collisionScale = new Vector2(1f, 1f);
                isRightAlign = false;
            }
            else if (targetPrefabName == "Attack_Near")
            {
                // Attack_Near gets no speed modifiers, so it spawns with zero speed. Its collision
                // box is stretched to both weapon ranges and right-aligned, and the 0.3 life ends
                // it.
                List<Vector2> speedModifiersForTown = new List<Vector2>();
                speedModifiersForTown.Clear();
                life = 0.3f;
                speedModifiers = speedModifiersForTown;

                collisionScale = new Vector2(weaponAttackRange, weaponAttackRangeY);
                isRightAlign = true;
            }
            else if (targetPrefabName == "Attack_Trace")
            {
                List<Vector2> speedModifiersForTown = new List<Vector2>();
                speedModifiersForTown.Clear();
                life = 2;
                speedModifiersForTown.Add(new Vector2(2f, 0.5f));
                speedModifiers = speedModifiersForTown;
                collisionScale = new Vector2(1f, 1f);
                isRightAlign = false;
            }
            else
            {
                List<Vector2> speedModifiersForTown = new List<Vector2>();

                bool shouldDoubleSpeed = false;
                float doubleSpeed = slotToActor.GetDictionaryFloat("Weapon/DoubleSpeed");
                // Only an exact value of 1 selects the faster speed.
                if (doubleSpeed == 1f)
                {
                    shouldDoubleSpeed = true;
                }
                speedModifiersForTown.Clear();
                // Life is range divided by speed, so speed times life equals the range. A range of
                // 10 at speed 20 gives a life of 0.5.
                if (shouldDoubleSpeed)
                {
                    life = weaponAttackRange / 30f;
                    speedModifiersForTown.Add(new Vector2(30f, 0f));
                }
                else
                {
                    life = weaponAttackRange / 20f;
                    speedModifiersForTown.Add(new Vector2(20f, 0f));
                }

                speedModifiers = speedModifiersForTown;
                collisionScale = new Vector2(1f, 1f);
                isRightAlign = false;
            }

            ApplyLocalOption(slotToActor);
        }

    }

    void ResetValue()
    {
        // Returns every option-driven field to its neutral value before ApplyLocalOption rebuilds
        // them. A burst of 0 still fires one volley through the base class.
        isPenetrating = false;
        burstOverrideWhenFirstPosition = new SecureInt(0);
        multishotOverrideWhenFirstPosition = new SecureInt(1);
        barrierOptionLevel = 0;
        strongerAgainstList.Clear();
        killBonusList.Clear();
        isVanguard = false;
        oneTurnKillChance = new SecureFloat(0f);
        isSuperKnockBack = false;
        comboDamageRatio = new SecureFloat(0f);
        optionCriticalMultiplier = new SecureInt(0);
        checkVanguard = false;
    }

    public void ApplyLocalOption(Telreto.FxR.SlotToActor slotToActor)
    {
        ResetValue();

        List<string> optionNameList = new List<string>();
        OptionStorage inst = ModelManager.Instance.OptionStorage;

        // Options blocked by an active story restriction are logged and dropped. The rest get the
        // Option_ prefix that the name checks below expect.
        if (slotToActor != null && inst != null)
        {
            List<string> localTempOptionNameList = inst.UsableOptionList(slotToActor.SlotModelToUse.ActorModel, slotToActor.SlotModelToUse.WeaponModel);
            foreach (string optionName in localTempOptionNameList)
            {
                if (ModelManager.Instance.SettingStorage.StoryModeActive && ModelManager.Instance.StoryStorage.IsActiveRestrictionType(IngameRestrictionType.Option, optionName))
                {
                    Debug.Log("Block!" + optionName);
                } else
                {
                    optionNameList.Add("Option_" + optionName);
                }
            }
        }

        bool forceOptionPenetration = false;
        // Attack_Near always penetrates. Because forceOptionPenetration makes the first chain skip
        // Multishot and Burst, it never gains extra shots, and the multishot code never meets its
        // empty speed list.
        if (targetPrefabName == "Attack_Near")
        {
            forceOptionPenetration = true;
            isPenetrating = true;
        }

        foreach (string option in optionNameList)
        {
            // Names are matched with Contains, so any option whose name includes the tag counts.
            // This chain and the one below are independent, so one option can set a value in each.
            if (option.Contains("Option_Multishot") && !forceOptionPenetration)
            {
                if (inst.IsValidOption(option))
                {
                    // A multishot value of 3 appends two modifiers scaled from the truncated first
                    // entry: (20, 0) yields (22, 0) and (24, 0).
                    multishotOverrideWhenFirstPosition.Value = (int)inst.GetInfo(option).OptionValue;
                    for (int i = 0; i < multishotOverrideWhenFirstPosition.Value-1; i++ )
                    {
                        //simply x2 as speed modifiers are same basically
                        speedModifiers.Add(new Vector2((int)speedModifiers[0].x * (1f+0.1f * (i+1)), (int)speedModifiers[0].y* (1f + 0.1f * (i+1))));
                    }
                }
            }
            else if (option.Contains("Option_Burst") && !forceOptionPenetration)
            {
                if (inst.IsValidOption(option))
                    burstOverrideWhenFirstPosition.Value = (int)inst.GetInfo(option).OptionValue;
            }
            else if (option.Contains("Option_Penetration") || forceOptionPenetration)
            {
                isPenetrating = true;
            }
            // Barrier takes the option's Level, while the party bonus below takes the OptionValue
            // of Option_Barrier_Max.
            if(option.Contains("Option_Barrier"))
            {
                if (inst.IsValidOption(option))
                    barrierOptionLevel = inst.GetInfo(option).Level;
            } else if(option.Contains("Option_Pickpocket"))
            {
                if (inst.IsValidOption(option))
                {
                    // Kill bonuses are keyed by name. Pickpocket and Recycle each add an entry
                    // rather than replace one.
                    NameIntPair pair = new NameIntPair();
                    pair.name = "Ruby";
                    pair.value = (int)inst.GetInfo(option).OptionValue;
                    killBonusList.Add(pair);
                }
                    
            } else if(option.Contains("Option_Recycle"))
            {
                if (inst.IsValidOption(option))
                {
                    NameIntPair pair = new NameIntPair();
                    pair.name = "RubyIfBarrier";
                    pair.value = (int)inst.GetInfo(option).OptionValue;
                    killBonusList.Add(pair);
                }

            }else if(option.Contains("Option_Vanguard"))
            {
                checkVanguard = true;
            } else if(option.Contains("Option_ComboDamage"))
            {
                if (inst.IsValidOption(option))
                    comboDamageRatio.Value = inst.GetInfo(option).OptionValue;
            } else if (option.Contains("Option_OneTurnKill"))
            {
                if (inst.IsValidOption(option))
                    oneTurnKillChance.Value = inst.GetInfo(option).OptionValue;
            }
            else if (option.Contains("Option_SuperKnockBack"))
            {
                isSuperKnockBack = true;
            } else if (option.Contains("Option_Critical"))
            {
                if (inst.IsValidOption(option))
                    optionCriticalMultiplier.Value = (int)inst.GetInfo(option).OptionValue;
            }
            else if (option.Contains("Option_Fire") || option.Contains("Option_Water") 
                || option.Contains("Option_Nature") || option.Contains("Option_Dark") 
                || option.Contains("Option_Light") || option.Contains("Option_Minion")
                || option.Contains("Option_Slime") || option.Contains("Option_Multileg")
                || option.Contains("Option_Champion"))
            {
                // Stores the full prefixed option name, once only.
                if (!strongerAgainstList.Contains(option))
                    strongerAgainstList.Add(option);
            }
        }

        #region 파티에 의한 옵션 추가

        // Party bonuses apply even when no slot or option storage was available above. Each is
        // skipped when the story restricts the matching option. AllBarrier overwrites any barrier
        // level set above, and the stronger-against entries are never duplicated.
        if (ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllBarrier) &&
            (ModelManager.Instance.StoryStorage.IsActiveRestrictionType(IngameRestrictionType.Option, "Barrier") == false) &&
            (ModelManager.Instance.OptionStorage.IsValidOption("Option_Barrier_Max")))
        {
            barrierOptionLevel = (int)ModelManager.Instance.OptionStorage.GetInfo("Option_Barrier_Max").OptionValue;
        }

        if (ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllMinion) &&
            (ModelManager.Instance.StoryStorage.IsActiveRestrictionType(IngameRestrictionType.Option, "Minion") == false) &&
            (strongerAgainstList.Contains("Option_Minion") == false))
        {
            strongerAgainstList.Add("Option_Minion");
        }
        if (ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllSlime) &&
            (ModelManager.Instance.StoryStorage.IsActiveRestrictionType(IngameRestrictionType.Option, "Slime") == false) &&
            (strongerAgainstList.Contains("Option_Slime") == false))
        {
            strongerAgainstList.Add("Option_Slime");
        }

        if (ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllMultileg) &&
            (ModelManager.Instance.StoryStorage.IsActiveRestrictionType(IngameRestrictionType.Option, "Multileg") == false) &&
            (strongerAgainstList.Contains("Option_Multileg") == false))
        {
            strongerAgainstList.Add("Option_Multileg");
        }

        if (ModelManager.Instance.PartyStorage.IsActivatedParty(PartyStorage.PartyBonusType.AllChampion) &&
            (ModelManager.Instance.StoryStorage.IsActiveRestrictionType(IngameRestrictionType.Option, "Champion") == false) &&
            (strongerAgainstList.Contains("Option_Champion") == false))
        {
            strongerAgainstList.Add("Option_Champion");
        }
        #endregion
    }

	protected override void ApplySettingsForSubGameObjects(ObjectActor actorToUse)
	{
        #region Special Particle About
        ObjectParticleAnimation particle = actorToUse.GetComponentInChildren<ObjectParticleAnimation>();
        // Only a particle whose lookup name is Weapon/AttackEffectName is swapped. A running
        // animation is stopped first, then the effect name from LoadSettings is loaded and
        // started.
        if (particle != null && particle.AnimationLookupName == "Weapon/AttackEffectName")
        {
            if (particle.AnimationName != null && particle.AnimationName != string.Empty)
            {
                particle.StopAnimation();
            }

            particle.AnimationName = additionalVisualPath;
            particle.LoadResource(null);
            particle.StartAnimation();
        }
        #endregion

		ActionGiveDamage[] giveDamageActions = actorToUse.GetComponentsInChildren<ActionGiveDamage>();
		
		foreach(ActionGiveDamage action in giveDamageActions)
		{
			// Every damage component on the spawned actor gets the current values, with isVanguard
			// as set by the last ProcessApplying.
			action.Damage = DamageOfAttack;
            action.IsPenetrating = isPenetrating;
            action.Critical = Critical;
            action.KillBonusList = killBonusList;

            action.StrongerAgainstList = strongerAgainstList;

            action.IsVanguard = isVanguard;
            action.ComboDamageRatio = comboDamageRatio.Value;
            action.OneTurnKillChance = oneTurnKillChance.Value;
            action.IsSuperKnockBack = isSuperKnockBack;
            action.OptionCriticalMultiplier = optionCriticalMultiplier.Value;

            // Damage aimed at the Barrier layer is active only when the barrier level is above
            // zero. Every other damage component is switched on.
            if (action.TargetLayerName == "Barrier")
            {
                bool destoryableByBarrier = barrierOptionLevel > 0 ? true : false;
                action.IsAvail = destoryableByBarrier;
                action.BarrierBreakableLevel = barrierOptionLevel;

            } else
            {
                action.IsAvail = true;
            }

		}
		
		ObjectPhysics physics = actorToUse.GetComponentInChildren<ObjectPhysics>();
		if (physics != null)
		{
			physics.SetCollisionBound(collisionScale, isRightAlign);
			// The visual is stretched on x to the collision width, so Attack_Near shows its range
			// and the other attack types keep a scale of 1.
			physics.InterpolatedVisualization.localScale = new Vector3(collisionScale.x, 1f, 1f);
		}
		
		// Uses this action's serialized bone system, not the owner's. It lowers the spawned actor
		// by 0.5, on top of the owner + initialPosition placement done before this call.
		if(shouldConsiderBoneAnimation && boneSystem != null)
		{
			if(boneSystem.ShouldChangePivotToKnee)
			{
				actorToUse.transform.position = new Vector3(actorToUse.transform.position.x, actorToUse.transform.position.y - 0.5f, actorToUse.transform.position.z);	
			}
		}
		
		// The base call comes last and applies the lifetime to 'Die Automatically' and the
		// follow-target settings.
		base.ApplySettingsForSubGameObjects(actorToUse);
	}

    protected override ObjectActor AskGenerateObjectActor()
    {
        ObjectActor targetActor = ObjectController.Instance.AddObjectActor(targetPrefabName);
		
        return targetActor;
    }

    protected override void ProcessApplying()
    {
        int multiAmountTemp = multishotAmount;
        int burstAmountTemp = burstAmount;
        // Only the first hero uses the option-driven counts, and vanguard also needs more than one
        // active hero. The serialized counts are put back once the base call returns.
        if (ownerActor == HeroController.Instance.FirstHero)
        {
            multishotAmount = multishotOverrideWhenFirstPosition.Value;
            burstAmount = burstOverrideWhenFirstPosition.Value;
            isVanguard = checkVanguard && HeroController.Instance.ActiveHeroCount > 1;
        }
        else
        {
            isVanguard = false;
        }

        base.ProcessApplying();

        multishotAmount = multiAmountTemp;
        burstAmount = burstAmountTemp;
    }

}
