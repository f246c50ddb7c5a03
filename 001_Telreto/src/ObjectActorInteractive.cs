/*
 * Adds jumping, damage, knockback and a set of game-event hooks to a scene actor. Almost every
 * On... handler follows the same dispatch pattern. It returns early while isDying is set. It then
 * applies each cached action whose EventType matches the event, and starts or stops each cached
 * animation whose StartingEvent or StopEvent matches, but only while playAnimation is true. Init
 * lazily caches the ObjectPhysics component, the berserk score multiplier and the adventure-level
 * damage boost, and the jump, attack and tracking paths call it first. OnAttacked ties these
 * together: it runs the hit hooks, applies knockback, computes the final damage, lowers HP and
 * reports damage, score and gold to ScoreController.
 */
using System.Collections.Generic;

using UnityEngine;

using Telreto.FxR;

public class ObjectActorInteractive : ObjectActor
{
	/// <summary>
	/// Exposed only through the LayerMaskInteractable property; nothing else in this class reads
	/// it.
	/// </summary>
	[SerializeField]
	LayerMask layerMaskInteractable;
	
	/// <summary>
	/// Jumps used since the last landing. OnLanding resets it to 0, and Jump and DoubleJump
	/// increment it. JumpByItem sets it to 1, and IsJumpAvail also sets it to 1 when the actor is
	/// airborne without having jumped.
	/// </summary>
	int jumpCount = 0;
	
	[SerializeField]
	protected int allowedJumpCount = 2;

    [SerializeField]
    private float knockBackInverseX = 0;

    [SerializeField]
    private bool knockBackCheckHeroStatus = false;

    /// <summary>
    /// Filled in by Init via GetComponent. It stays null before Init runs, or if the GameObject has
    /// no ObjectPhysics component.
    /// </summary>
    ObjectPhysics physicsForActor;

	/// <summary>
	/// Read by OnLanding: when true, landing makes the actor idle and turns playAnimation off.
	/// </summary>
	bool shouldSetDontPlayAfterLanding = false;
	
    /// <summary>
    /// Alternative for damage when attacking.
    /// Currently, the only use for this is when dealing boss with other misstypes.
    /// </summary>
    [SerializeField]
    List<string> vulnerablePointList;

    /// <summary>
    /// Flat damage added to every positive hit in OnAttacked. It is captured once in Init from
    /// AdventureLevelStorage.CurDamageBoost and clamped to at least 0.
    /// </summary>
    SecureInt adventureLevelBoostDamage;
    /// <summary>
    /// Factor applied to the kill score while the hero is berserk. Init captures it once, so later
    /// changes to the hero effect's multiplier are not picked up by this actor.
    /// </summary>
    float berserkScoreMultiplier;

    public LayerMask LayerMaskInteractable
	{ 
		get
		{
			return layerMaskInteractable;
		}

		set
		{
			layerMaskInteractable = value;
		}
	}
	
	public int JumpCount
	{
		get
		{
			return jumpCount;
		}

		set
		{
			jumpCount = value;
		}
	}

    /// <summary>
    /// Null until Init has run, so callers reading it early get null.
    /// </summary>
    public ObjectPhysics PhysicsForActor
    {
        get
        {
            return physicsForActor;
        }
    }

    /// <summary>
    /// Forwards to the physics component, so it needs Init to have set physicsForActor first.
    /// </summary>
    public Transform InterpolatedVisualization
    {
        get
        {
            return physicsForActor.InterpolatedVisualization;
        }
    }

	/// <summary>
	/// Not a pure query: it calls Init, and in one case it changes jumpCount. On the ground, a jump
	/// is allowed only with jumpCount 0. In the air, a jump is allowed while jumpCount is below
	/// allowedJumpCount. On the ground with jumpCount above 0 (landed but OnLanding not yet
	/// called), it returns false.
	/// </summary>
	public bool IsJumpAvail
    {
        get
        {
            Init();
            // Can't Jump more than allowed
            if (jumpCount < allowedJumpCount)
            {
                // Can jump if on ground and not jumped yet.
                if (physicsForActor.IsOnGround && jumpCount == 0)
                {
                    return true;
                }

                // Can jump if in the air and still have more jump.
                if (!physicsForActor.IsOnGround && jumpCount > 0)
                {
                    return true;
                }

                // Can jump if in the air without having jumped.
                if (!physicsForActor.IsOnGround && jumpCount == 0)
                {
                    // Walking off a ledge counts as the ground jump. For example, with
                    // allowedJumpCount 2, falling with jumpCount 0 sets it to 1 and returns true.
                    // JumpOrDoubleJump then calls DoubleJump, which raises the count to 2, and no
                    // further air jump is allowed.
                    jumpCount = 1;
                    return true;
                }

                // Fail other case.
                return false;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// for use fromHeroController.
    /// </summary>
    public bool IsAttackAvail
    {
        get
        {
            // Unlike IsJumpAvail, this getter does not call Init, so physicsForActor must already
            // be set when it is read. It returns false only while the physics component reports
            // IsFollowing.
            if (physicsForActor.IsFollowing)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// for use from Tracking controller.
    /// </summary>
    public bool IsTrackingAvail
    {
        get
        {
            Init();
            // Tracking is refused only while the physics component reports the actor on a wall.
            return !physicsForActor.IsOnWall;
        }
    }

	/// <summary>
	/// If I set this true, you can point the Object where it stopped. Easymotion will work.
	/// </summary>
	public bool ShouldSetDontPlayAfterLanding
	{
		get
        {
			return shouldSetDontPlayAfterLanding;
        }
		set
        {
			shouldSetDontPlayAfterLanding = value;
        }
	}

    public List<string> VulnerablePointList
    {
        get
        {
            return vulnerablePointList;
        }

        set
        {
            vulnerablePointList = value;
        }
    }

	/// <summary>
	/// The block inside runs only while isInited is false, while base.Init is called on every call,
	/// after this class's setup. The berserk multiplier is fixed at 0.5 when story mode is active
	/// and the story restriction "BererkScore" of type Option is active. Otherwise it is copied
	/// from the hero effect.
	/// </summary>
	public override void Init()
	{
		if(!isInited)
		{
			physicsForActor = GetComponent<ObjectPhysics>();

            if (ModelManager.Instance.SettingStorage.StoryModeActive)
            {
                if (ModelManager.Instance.StoryStorage.IsActiveRestrictionType(IngameRestrictionType.Option, "BererkScore"))
                {
                    berserkScoreMultiplier = 0.5f;
                }
                else
                {
                    berserkScoreMultiplier = HeroController.Instance.HeroEffect.BerserkScoreMultiplier;
                }
            }
            else
            {
                berserkScoreMultiplier = HeroController.Instance.HeroEffect.BerserkScoreMultiplier;
            }

            adventureLevelBoostDamage = new SecureInt(ModelManager.Instance.AdventureLevelStorage.CurDamageBoost);

            // Clamps a negative stored boost to 0, so the adventure level can only add damage and
            // never reduce it.
            if (adventureLevelBoostDamage.Value < 0)
            {
                adventureLevelBoostDamage.Value = 0;
            }
        }

		base.Init();
	}

    /// <summary>
    /// Builds a table from category to the strongest OptionValue among the attacker's strong types,
    /// then multiplies result by that value once for each vulnerable type in a listed category.
    /// Example: strong types of category X with values 1.5 and 2.0 give X = 2.0. Vulnerable types
    /// of categories X and Y then give 2.0, since Y is not in the table. Two vulnerable types of
    /// category X give 4.0. Empty lists give 1.
    /// </summary>
    public float VulnerableDamageMultiplier(List<string> strongList, List<string> vulnerableList)
    {
        float result = 1f;
        Dictionary<string, float> categoryStrengthDictionary = new Dictionary<string, float>();
        OptionStorage optionStorage = ModelManager.Instance.OptionStorage;

        foreach (string strongMisstype in strongList)
        {
            OptionInfo info = optionStorage.GetInfo(strongMisstype);

            if (!categoryStrengthDictionary.ContainsKey(info.Category))
            {
                // Each category starts at 1, so a strong type whose OptionValue is below 1 can
                // never make the multiplier shrink below 1.
                categoryStrengthDictionary.Add(info.Category, 1f);
            }

            if (categoryStrengthDictionary[info.Category] < info.OptionValue)
            {
                categoryStrengthDictionary[info.Category] = info.OptionValue;
            }
        }

        foreach (string vulnerableMisstype in vulnerableList)
        {
            OptionInfo info = optionStorage.GetInfo(vulnerableMisstype);

            // Vulnerable types whose category has no strong entry add nothing. The same category
            // listed twice multiplies twice.
            if (categoryStrengthDictionary.ContainsKey(info.Category))
            {
                result *= categoryStrengthDictionary[info.Category];
            }
        }

        return result;
    }

    /// <summary>
    /// Runs in this order: the ATTACKED and critical hooks, then knockback, then the damage math,
    /// then HP, then feedback, score and gold. Example: base damage 10, vulnerability multiplier 2
    /// and boost 3 give 10 × 2 + 3 = 23 damage. Subclasses override this to skip or narrow the
    /// handling.
    /// </summary>
    public virtual void OnAttacked(float damage, bool isCritical, List<string> strongerAgainst, List<NameIntPair> bonusWhenKilled, Vector2 knockBackDegree)
    {
		if(isDying == true)
			return;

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

        // Knockback is applied before any damage is computed, so even a hit that deals 0 damage or
        // kills the actor still pushes it.
        OnKnockBack(knockBackDegree);

        // The vulnerability multiplier is applied only when both the attacker's strong list and
        // this actor's vulnerablePointList are present; a null on either side leaves damage
        // unchanged.
        if (strongerAgainst != null && vulnerablePointList != null)
        {
            float vulnerableDamageMultiplier = VulnerableDamageMultiplier(strongerAgainst, vulnerablePointList);
            damage *= vulnerableDamageMultiplier;
        }

        // The boost is added only to positive damage, so a 0-damage hit stays 0 instead of
        // becoming the boost value.
        if(damage > 0)
        {
            damage += adventureLevelBoostDamage.Value;
        }

        // During the tutorial, every hit is forced to 100 damage until the score model has
        // recorded 2 kills, overriding the multiplier and boost above.
        if (TutorialController.Instance != null && TutorialController.Instance.IsTutorial && ScoreController.Instance.ScoreModel.Kills < 2)
        {
            damage = 100;
        }

        // HP Decrease
        float backUpTargetHP = currentHP;

        // Negative damage does not heal: it drops HP straight to 0, which kills the actor.
        if (damage < 0)
        {
            currentHP = 0;
        }
        else
        {
            currentHP -= damage;
        }

        // Keeps HP from going below 0 when damage exceeds the remaining HP.
        if (currentHP < 0)
        {
            currentHP = 0;
        }

        // A one-kill means the actor went from exactly MaxHP to 0 in this single hit. Any earlier
        // damage, even 1 point, rules it out.
        bool _isOneKill = backUpTargetHP == MaxHP && currentHP == 0 ? true : false;

        // Damage Give. Make Give Data to hero. For important calculate score.
        ScoreController.Instance.AddGivenDamage((int)(backUpTargetHP - currentHP));

        //
        // if berserk mode on, show clash animation
        //
        if (objectLifeAnimation != null && HeroController.Instance.HeroEffect.IsBerserk)
        {
            // While the hero is berserk, the clash effect replaces the damage number and one-kill
            // display entirely.
            objectLifeAnimation.ShowClash();
        }
        else if (damage >= 0)
        {
            // Reached when the hero is not berserk, or when objectLifeAnimation is null. Negative
            // damage shows nothing because of the damage >= 0 test.
            if (objectLifeAnimation != null)
            {
                if (_isOneKill)
                {
                    objectLifeAnimation.ShowOnekill(false);
                }

                // Attack value
                if (isCritical)
                {
                    // The float damage is truncated for display, so 23.7 is shown as 23.
                    objectLifeAnimation.ShowHPChange((int)damage, true);
                }
                else
                {
                    objectLifeAnimation.ShowHPChange((int)damage, false);
                }
            }
        }

        // Kill score is awarded when HP is 0, except for objects on the "Box" layer. The factors
        // multiply together: a one-kill bonus of 1.5 with a berserk multiplier of 0.5 gives 0.75,
        // so a GivingScore of 100 adds 75.
        if (this.currentHP == 0 && this.gameObject.layer != LayerMask.NameToLayer("Box"))
        {
			// Adjust ScoreController.
			float scoreMultiplier = 1.0f;

			if(_isOneKill)
            {
				if(HeroController.Instance.FirstHero != null)
                {
                    scoreMultiplier *= HeroController.Instance.FirstHero.OnekillBonus;
                }
            }

            if(HeroController.Instance.HeroEffect.IsBerserk)
            {
                scoreMultiplier *= berserkScoreMultiplier;
            }

            if(ModelManager.Instance.SettingStorage.hellModeActive)
            {
                scoreMultiplier *= ScoreController.Instance.HellModeMultipleValue;
            }

            if(HeroController.Instance.HeroEffect.IsKillScoreBonus)
            {
                scoreMultiplier *= ModelManager.Instance.PartyStorage.Multiplied(PartyStorage.PartyBonusType.KillScoreBonus);
            }

            if(ModelManager.Instance.SettingStorage.BlitzModeActive)
            {
                scoreMultiplier *= BlitzModeController.Instance.CurrentScoreMultiplier;
            }

			// The cast truncates the scaled score toward zero, so 74.9 adds 74.
			ScoreController.Instance.AddScore((int)(this.GivingScore * scoreMultiplier));
        }

        // Gold is paid separately from score and is not excluded for the "Box" layer. "Ruby"
        // entries always pay on a kill, and "RubyIfBarrier" entries pay only when this object is
        // on the "Barrier" layer. Null entries are skipped.
        if (CurrentHP == 0 && bonusWhenKilled != null)
        {
            foreach (NameIntPair nip in bonusWhenKilled)
            {
                if (nip != null)
                {
                    if (nip.name.Equals("Ruby"))
                    {
                        ScoreController.Instance.AddGold(nip.value);
                    }
                    else if (nip.name.Equals("RubyIfBarrier") && this.gameObject.layer == LayerMask.NameToLayer("Barrier"))
                    {
                        ScoreController.Instance.AddGold(nip.value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The other actor is cast with "as", so an actor that is not an ObjectActorInteractive reaches
    /// the OTHER_ENTERING actions as null.
    /// </summary>
    public void OnOtherEntering(ObjectActor otherActor)
    {
        if (isDying == true)
            return;

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.OTHER_ENTERING)
                {
                    a.ApplyAction(otherActor as ObjectActorInteractive);
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.OTHER_ENTERING)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.OTHER_ENTERING)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Same dispatch as OnOtherEntering, but for OTHER_STAYING; a non-interactive other actor is
    /// again passed as null.
    /// </summary>
    public void OnOtherStaying(ObjectActor otherActor)
    {
        if (isDying == true)
            return;

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.OTHER_STAYING)
                {
                    a.ApplyAction(otherActor as ObjectActorInteractive);
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.OTHER_STAYING)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.OTHER_STAYING)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Same dispatch for OTHER_EXITING, with the same null cast for a non-interactive other actor.
    /// </summary>
    public void OnOtherExiting(ObjectActor otherActor)
    {
        if (isDying == true)
            return;

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.OTHER_EXITING)
                {
                    a.ApplyAction(otherActor as ObjectActorInteractive);
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.OTHER_EXITING)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.OTHER_EXITING)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Dispatches the FLOATING actions and animations; skipped entirely while dying.
    /// </summary>
    public void OnFloating()
    {
        if (isDying == true)
        {
            return;
        }

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.FLOATING)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.FLOATING)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.FLOATING)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Resetting jumpCount before the LANDING actions means those actions already see the actor as
    /// having no jumps used.
    /// </summary>
    public void OnLanding()
    {
        if (isDying == true)
            return;

        jumpCount = 0;

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.LANDING)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.LANDING)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.LANDING)
                {
                    o.StopAnimation();
                }
            }
        }

		// Checked after the landing animations so that they still start. Turning playAnimation off
		// afterwards makes every later handler skip its animations while still running its
		// actions.
		if (ShouldSetDontPlayAfterLanding)
        {
			BecomeIdle();
			playAnimation = false;
        }
    }

    /// <summary>
    /// Dispatches BERSERK_START actions and animations; nothing happens while the actor is dying.
    /// </summary>
    public void OnBerserkStart()
    {
        if (isDying == true)
            return;

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.BERSERK_START)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.BERSERK_START)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.BERSERK_START)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Dispatches BERSERK_END, the counterpart of OnBerserkStart.
    /// </summary>
    public void OnBerserkEnd()
    {
        if (isDying == true)
            return;

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.BERSERK_END)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.BERSERK_END)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.BERSERK_END)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Dispatches MAGNET_START actions and animations.
    /// </summary>
    public void OnMagnetStart()
    {
        if (isDying == true)
            return;

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.MAGNET_START)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.MAGNET_START)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.MAGNET_START)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Dispatches MAGNET_END, the counterpart of OnMagnetStart.
    /// </summary>
    public void OnMagnetEnd()
    {
        if (isDying == true)
            return;

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.MAGNET_END)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.MAGNET_END)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.MAGNET_END)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Like the other handlers, this returns while isDying is set, so RESURRECT actions run only on
    /// an actor that is not currently dying.
    /// </summary>
    public void OnResurrect()
    {
        if (isDying == true)
            return;

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.RESURRECT)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.RESURRECT)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.RESURRECT)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Dispatches NEED_BUOYANCY actions and animations.
    /// </summary>
    public void OnNeedForBuoyancy()
    {
        if (isDying == true)
            return;

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.NEED_BUOYANCY)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.NEED_BUOYANCY)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.NEED_BUOYANCY)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Example: knockBackDegree (4, 2) with KnockBackWeight 0.5 gives (2, 1). If the actor's x is
    /// below knockBackInverseX, this becomes (-2, 1). Returns without effect while physicsForActor
    /// is null, for instance before Init.
    /// </summary>
    public void OnKnockBack(Vector2 knockBackDegree)
    {
        if(physicsForActor == null)
        {
            return;
        }

        Vector2 knockBack = knockBackDegree * physicsForActor.KnockBackWeight;

        // Because && binds tighter than ||, the position test and the berserk test are
        // alternatives: either one mirrors the x component, and the y component is never mirrored.
        if(gameObject != null && transform.position.x < knockBackInverseX || (knockBackCheckHeroStatus && HeroController.Instance.HeroEffect.IsBerserk))
        {
            AddSpeed(new Vector2(knockBack.x * -1, knockBack.y));
        }
        else
        {
            AddSpeed(knockBack);
        }
    }

    /// <summary>
    /// Dispatches ATTACK_RAISE_START actions and animations.
    /// </summary>
    public void OnAttackRaiseStart()
    {
        if (isDying == true)
        {
            return;
        }
        
        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.ATTACK_RAISE_START)
                {
                    a.ApplyAction();
                }
            }
        }
        
        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.ATTACK_RAISE_START)
                {
                    o.StartAnimation();
                }
                
                if (o.StopEvent == EventTypeForAction.ATTACK_RAISE_START)
                {
                    o.StopAnimation();
                }
            }
        }
    }
    
    /// <summary>
    /// Dispatches ATTACK_RAISE_END, the counterpart of OnAttackRaiseStart.
    /// </summary>
    public void OnAttackRaiseEnd()
    {
        if (isDying == true)
        {
            return;
        }
        
        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.ATTACK_RAISE_END)
                {
                    a.ApplyAction();
                }
            }
        }
        
        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.ATTACK_RAISE_END)
                {
                    o.StartAnimation();
                }
                
                if (o.StopEvent == EventTypeForAction.ATTACK_RAISE_END)
                {
                    o.StopAnimation();
                }
            }
        }
    }
    
    /// <summary>
    /// Dispatches COOL_TIME_DECREASE_START actions and animations.
    /// </summary>
    public void OnCooltimeDecreaseStart()
    {
        if (isDying == true)
        {
            return;
        }
        
        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.COOL_TIME_DECREASE_START)
                {
                    a.ApplyAction();
                }
            }
        }
        
        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.COOL_TIME_DECREASE_START)
                {
                    o.StartAnimation();
                }
                
                if (o.StopEvent == EventTypeForAction.COOL_TIME_DECREASE_START)
                {
                    o.StopAnimation();
                }
            }
        }
    }
    
    /// <summary>
    /// Dispatches COOL_TIME_DECREASE_END, the counterpart of OnCooltimeDecreaseStart.
    /// </summary>
    public void OnCooltimeDecreaseEnd()
    {
        if (isDying == true)
        {
            return;
        }
        
        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.COOL_TIME_DECREASE_END)
                {
                    a.ApplyAction();
                }
            }
        }
        
        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.COOL_TIME_DECREASE_END)
                {
                    o.StartAnimation();
                }
                
                if (o.StopEvent == EventTypeForAction.COOL_TIME_DECREASE_END)
                {
                    o.StopAnimation();
                }
            }
        }
    }
    
    /// <summary>
    /// Dispatches LIGHTNING actions and animations.
    /// </summary>
    public void OnLightning()
    {
        if (isDying == true)
        {
            return;
        }
        
        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.LIGHTNING)
                {
                    a.ApplyAction();
                }
            }
        }
        
        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.LIGHTNING)
                {
                    o.StartAnimation();
                }
                
                if (o.StopEvent == EventTypeForAction.LIGHTNING)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Unlike the other handlers, there is no isDying check, so EXPLOSION actions and animations
    /// still run while the actor is dying.
    /// </summary>
    public void OnExplosion()
    {
        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.EXPLOSION)
                {
                    a.ApplyAction();
                }
            }
        }
        
        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.EXPLOSION)
                {
                    o.StartAnimation();
                }
                
                if (o.StopEvent == EventTypeForAction.EXPLOSION)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Dispatches CHANGED_POSITION actions and animations.
    /// </summary>
    public void OnChangedPosition()
    {
        if (isDying == true)
        {
            return;
        }

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.CHANGED_POSITION)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.CHANGED_POSITION)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.CHANGED_POSITION)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Dispatches SHIELD_START actions and animations.
    /// </summary>
    public void OnShieldStart()
    {
        if (isDying == true)
        {
            return;
        }

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.SHIELD_START)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.SHIELD_START)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.SHIELD_START)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Dispatches SHIELD_END actions and animations.
    /// </summary>
    public void OnShieldEnd()
    {
        if (isDying == true)
        {
            return;
        }

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.SHIELD_END)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.SHIELD_END)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.SHIELD_END)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Dispatches SHIELD_BREAK actions and animations.
    /// </summary>
    public void OnShieldBreak()
    {
        if (isDying == true)
        {
            return;
        }

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.SHIELD_BREAK)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.SHIELD_BREAK)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.SHIELD_BREAK)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Dispatches BLITZ_ACCELERATION_START actions and animations.
    /// </summary>
    public void OnBlitzAccelerationStart()
    {
        if (isDying == true)
        {
            return;
        }

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.BLITZ_ACCELERATION_START)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.BLITZ_ACCELERATION_START)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.BLITZ_ACCELERATION_START)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Dispatches BLITZ_ACCELERATION_END, the counterpart of OnBlitzAccelerationStart.
    /// </summary>
    public void OnBlitzAccelerationEnd()
    {
        if (isDying == true)
        {
            return;
        }

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.BLITZ_ACCELERATION_END)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.BLITZ_ACCELERATION_END)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.BLITZ_ACCELERATION_END)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Picks Jump when no jump has been used and DoubleJump otherwise. It does not check
    /// availability itself; IsJumpAvail is the separate check.
    /// </summary>
    public void JumpOrDoubleJump()
	{
        if (jumpCount == 0)
            Jump();
		else
			DoubleJump();
	}
	
	/// <summary>
	/// Sets jumpCount to 1 rather than adding to it, so an item jump always leaves allowedJumpCount
	/// minus 1 air jumps, however many jumps were used before. There is no isDying check here.
	/// </summary>
	public void JumpByItem()
	{
        Init();

        jumpCount = 1;

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.JUMP_BY_ITEM)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.JUMP_BY_ITEM)
                {
                    o.StartAnimation();
                    // Item-jump animations stop on a fixed 1-second timer instead of through a
                    // StopEvent.
                    o.StopAnimationAfter(1.0f);
                }
            }
        }
    }

    void Jump()
	{
        Init();

        // No limit check here. Jump is reached through JumpOrDoubleJump only when jumpCount is 0,
        // so the count becomes 1.
        jumpCount += 1;

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.JUMPING)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.JUMPING)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.JUMPING)
                {
                    o.StopAnimation();
                }
            }
        }
    }
	
	void DoubleJump()
	{
        Init();

        // The jump limit applies only while the physics component is not following. While
        // following, the actor can keep jumping and jumpCount keeps growing.
        if (!physicsForActor.IsFollowing && allowedJumpCount <= jumpCount)
        {
            return;
        }

        jumpCount += 1;

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.DOUBLEJUMPING)
                {
                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.DOUBLEJUMPING)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.DOUBLEJUMPING)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    public void Attack()
    {
        // Runs the ATTACKING actions and animations; unlike the event handlers, there is no
        // isDying check.
        Init();

        float startingTimeIfCool = 0;

        if (cachedListOfActions.Count != 0)
        {
            foreach (ActionBase a in cachedListOfActions)
            {
                if (a.EventType == EventTypeForAction.ATTACKING)
                {
                    if (a.IsCooling && a.TimeSinceStopped > 0.3f)
                    {
                        startingTimeIfCool = Mathf.Max(a.CoolTime - a.TimeSinceStopped, startingTimeIfCool);
                    }

                    a.ApplyAction();
                }
            }
        }

        if (cachedListOfAnimation.Count != 0 && playAnimation)
        {
            foreach (ObjectAnimation o in cachedListOfAnimation)
            {
                if (o.StartingEvent == EventTypeForAction.ATTACKING)
                {
                    o.StartAnimation();
                }

                if (o.StopEvent == EventTypeForAction.ATTACKING)
                {
                    o.StopAnimation();
                }
            }
        }
    }

    protected override void CheckDeadzone()
    {
        // While the physics component is following, the base deadzone check is skipped, so the
        // actor is not handled as outside the deadzone at those times.
        if (physicsForActor != null && physicsForActor.IsFollowing)
        {
            return;
        }

        base.CheckDeadzone();
    }

    void AddSpeed(Vector2 applyingSpeed)
    {
        // Both components replace the current physics speed rather than adding to it, so a
        // knockback overrides whatever motion the actor had.
        this.physicsForActor.XSpeed = applyingSpeed.x;
        this.physicsForActor.YSpeed = applyingSpeed.y;
    }
}
