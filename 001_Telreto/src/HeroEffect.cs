/*
 * Tracks the hero party's timed and toggled effects and passes each change on to the hero, sound,
 * tile, speed and setting controllers. The effects include berserk, magnet, attack raise, cooldown
 * decrease, invisibility, a short invincibility, shield, ruby plus, lightning and explosion. Each
 * Process method checks the game phase and sets a flag; for timed effects it also resets an
 * elapsed counter and stores the length to use. Update advances those counters through
 * ProcessFinishingEffects and calls the matching Stop method when the time runs out. Init, run
 * lazily from most public methods, registers one named bool carrier per managed option with
 * SettingController. ApplyHeroGlobalSettings later resets, raises and switches those options from
 * the weapon holder's usable options and the active party bonuses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR;

public class HeroEffect : MonoBehaviour
{

    /// <summary>
    /// 캐릭터 효과.
    /// </summary>
    public enum EffectType
    {
        NONE = 0,

        /// <summary>
        /// Single-bit flags, so they can be combined with | and tested with &amp;, as
        /// ProcessResurrection, RecoveryEffect and StopEffects do; IN_GAME_ALL comes to 15.
        /// </summary>
        MAGNET = 1 << 0,
        ATTACKRAISE = 1 << 1,
        COOLTIMEDECREASE = 1 << 2,
        INVISIBLE = 1 << 3,

        /// <summary>
        /// These store values are not single bits: 22 sets the bits 16, 4 and 2, so a test like (x
        /// &amp; STORE_MAGNET) == STORE_MAGNET passes only when all three are set. ALL (127) passes
        /// every such test, while IN_GAME_ALL (15) or ATTACKRAISE | COOLTIMEDECREASE (6) passes
        /// none of the three store tests.
        /// </summary>
        STORE_MAGNET = 22,
        STORE_SHIELD = 50,
        STORE_RUBY_PLUS = 100,

        IN_GAME_ALL = MAGNET | ATTACKRAISE | COOLTIMEDECREASE | INVISIBLE,

        ALL = 127
    }

    /// <summary>
    /// Holds 1 while berserk is on and 0 otherwise; it stays null until Start, and IsBerserk reads
    /// null as false and drops writes until then.
    /// </summary>
    private SecureInt isBerserk;
    private float berserkDurationUsed;      // Time to be applied to be a berserk erase character
    /// <summary>
    /// Seconds since berserk began, advanced each frame; -1 marks an endless berserk that the frame
    /// timer skips, and StopBerserkNow sets float.MaxValue so the next frame ends it.
    /// </summary>
    private float berserkPassed;
    private SecureInt berserkDurationMultiplier;    // Berserk duration / magnification
    private SecureInt berserkDurationLevel;		    // Berserk Duration Augmentation.
    private SecureInt berserkScoreValue;
    private SecureInt magnetTimeMultiplier;         // Magnet Time / Magnification
    private bool selfExplosion;			            // Explosive bullet.
    private SecureFloat evadeChance;                // Evade chance.
	/// <summary>
	/// The BoolCarrier fields are set only in Init, by matching substrings of the managed option
	/// names, and stay null for any keyword no listed name contains.
	/// </summary>
	private BoolCarrier stageSales; // Sales on Stage Start.
	private BoolCarrier partyAttack; // Attack the same party.
	private BoolCarrier rangeIncrease; // Increase hit range.
	private BoolCarrier killScoreBonus; // Kill Bonus.
	private BoolCarrier attackRaise; // Attack Bonus and Attack Speed Bonus.
	private BoolCarrier AttackBonus; // Attack Power Bonus.
	private BoolCarrier CriticalRaise; // Critical At random intervals.
	private BoolCarrier cooltimeDecrease; // Shorten cooldown.
    private BoolCarrier gainExpensiveRuby; // Increase Ruby obtain rate for Price Ruby.
    private BoolCarrier berserkRubyBonus; // Bonus Ruby obtained in Berserk.

    /// <summary>
    /// Option names that Init registers with SettingController as carriers named "Option_" + name,
    /// and that ApplyHeroGlobalSettings switches off before reapplying.
    /// </summary>
    [SerializeField] private List<string> globalOptionNamesToMange = new List<string>();

    [SerializeField] private bool isMiniInvincible;
    /// <summary>
    /// Each timed effect keeps a pair like this: the length chosen when it started and the seconds
    /// elapsed since then, compared in ProcessFinishingEffects.
    /// </summary>
    private float miniInvincibleDurationUsed;
    private float miniInivinciblePassed;

    /// <summary>
    /// Base berserk length in seconds, multiplied by BerserkDurationMultiplier in the parameterless
    /// ProcessBerserk.
    /// </summary>
    [SerializeField] private float berserkDuration = 3;
    [SerializeField] private float miniInivincibleDuration = 1;

    /// <summary>
    /// Same 1/0 scheme as isBerserk, also created in Start; IsMagnet reads null as false.
    /// </summary>
    private SecureInt isMagnet;
    [SerializeField] private float magnetDuration = 3;
    private float magnetDurationused;
    private float magnetPassed;

    [SerializeField] private bool isAttackRaise;
    [SerializeField] private float attackRaiseDuration = 3;
    [SerializeField] private float attackRaiseValue = 0.5f;
    private float attackRaiseDurationused;
    private float attackRaisePassed;

    [SerializeField] private bool isCooltimeDecrease;
    [SerializeField] private float cooltimeDecreaseDuration = 3;
    private float cooltimeDecreaseDurationused;
    private float cooltimeDecreasePassed;

    [SerializeField] private bool isInvisible;
    [SerializeField] private float invisibleDuration = 3;
    private float invisibleDurationused;
    private float invisiblePassed;

    [SerializeField] private bool isLightning;
    [SerializeField] private bool isExplosion;

    [SerializeField] private bool isStoreMagnet;
    [SerializeField] private bool isRubyPlus;
    /// <summary>
    /// A length of -1 makes ProcessFinishingEffects skip the ruby plus timer, so the effect lasts
    /// until StopRubyPlus or StopEffects is called.
    /// </summary>
    [SerializeField] private float rubyPlusDuration = -1;
    private float rubyPlusDurationused;
    private float rubyPlusPassed;

    [SerializeField] private bool isShield;
    /// <summary>
    /// As with ruby plus, -1 leaves the shield untimed; it then ends through StopShield,
    /// ShieldBreak or StopEffects.
    /// </summary>
    [SerializeField] private float shieldDuration = -1;
    private float shieldDurationused;
    private float shieldPassed;

    [SerializeField] private string berserkStartSound;
    [SerializeField] private string berserkStopSound;
    [SerializeField] private string shieldBreakSound;

    #region Properties
    /// <summary>
    /// Reads and writes pass through the SecureInt as 1 or 0; before Start has created it, reads
    /// give false and writes are dropped.
    /// </summary>
    public bool IsBerserk
    {
        get
        {
            if (isBerserk == null)
            {
                return false;
            }
            return isBerserk.Value == 1;
        }
        set
        {
            if (isBerserk != null)
            {
                if (value)
                {
                    isBerserk.Value = 1;
                }
                else
                {
                    isBerserk.Value = 0;
                }
            }
        }
    }
    public float BerserkDuration
    {
        get
        {
            return berserkDuration;
        }
    }

    /// <summary>
    /// These option values are created on first read with a neutral default (multiplier 1, level 0,
    /// score 1, magnet 1, evade 0) and are written only from ResetGlobalOptions and
    /// ApplyGlobalOptionValue.
    /// </summary>
    public int BerserkDurationMultiplier
    {
        get
        {
            if (berserkDurationMultiplier == null)
            {
                berserkDurationMultiplier = new SecureInt(1);
            }
            return berserkDurationMultiplier.Value;
        }
        private set
        {
            if (berserkDurationMultiplier == null)
            {
                berserkDurationMultiplier = new SecureInt(value);
            }
            else
            {
                berserkDurationMultiplier.Value = value;
            }
        }
    }

    public int BerserkDurationLevel
    {
        get
        {
            if (berserkDurationLevel == null)
            {
                berserkDurationLevel = new SecureInt(0);
            }
            return berserkDurationLevel.Value;
        }
        private set
        {
            if (berserkDurationLevel == null)
            {
                berserkDurationLevel = new SecureInt(value);
            }
            else
            {
                berserkDurationLevel.Value = value;
            }
        }
    }

    public int BerserkScoreValue
    {
        private set
        {
            if (berserkScoreValue == null)
            {
                berserkScoreValue = new SecureInt(value);
            }
            else
            {
                berserkScoreValue.Value = value;
            }
        }
        get
        {
            if (berserkScoreValue == null)
            {
                berserkScoreValue = new SecureInt(1);
            }
            return berserkScoreValue.Value;
        }
    }

    /// <summary>
    /// Half of BerserkScoreValue: the default value 1 gives 0.5, and an option value of 3 gives
    /// 1.5.
    /// </summary>
    public float BerserkScoreMultiplier
    {
        get
        {
            return BerserkScoreValue * 0.5f;
        }
    }

    public int MagnetTimeMultiplier
    {
        get
        {
            if (magnetTimeMultiplier == null)
            {
                magnetTimeMultiplier = new SecureInt(1);
            }
            return magnetTimeMultiplier.Value;
        }
        private set
        {
            if (magnetTimeMultiplier == null)
            {
                magnetTimeMultiplier = new SecureInt(value);
            }
            else
            {
                magnetTimeMultiplier.Value = value;
            }
        }
    }

    public bool IsSelfExplosion
    {
        get
        {
            return selfExplosion;
        }
    }

    public float EvadeChance
    {
        get
        {
            if (evadeChance == null)
            {
                evadeChance = new SecureFloat(0);
            }
            return evadeChance.Value;
        }
        private set
        {
            if (evadeChance == null)
            {
                evadeChance = new SecureFloat(value);
            }
            else
            {
                evadeChance.Value = value;
            }
        }
    }

    /// <summary>
    /// These getters read the carrier without a null check, so they rely on Init having run with a
    /// managed name that contains the matching keyword.
    /// </summary>
    public bool IsStageSales{
		get { return this.stageSales.value; }
	}

	public bool IsPartyAttack{
		get { return this.partyAttack.value; }
	}

	public bool IsRangeIncrease{
		get { return this.rangeIncrease.value; }
	}

	public bool IsKillScoreBonus{
		get { return this.killScoreBonus.value; }
	}

	public bool IsAttackRaiseOption{
		get { return this.attackRaise.value; }
	}

	public bool IsAttackBonus{
		get { return this.AttackBonus.value; }
	}

	public bool IsCriticalRaise{
		get { return this.CriticalRaise.value;}
	}

	public bool IsCooltimeDecreaseOption{
		get { return this.cooltimeDecrease.value;}
	}

    public bool IsGainExpensiveRuby
    {
        get { return this.gainExpensiveRuby.value; }
    }

    public bool IsBerserkRubyBonus
    {
        get { return this.berserkRubyBonus.value; }
    }

    public bool IsMiniInvincible
    {
        get
        {
            return isMiniInvincible;
        }
    }

    public bool IsMagnet
    {
        get
        {
            if (isMagnet == null)
            {
                return false;
            }
            return isMagnet.Value == 1;
        }
        set
        {
            if (isMagnet != null)
            {
                if (value)
                {
                    isMagnet.Value = 1;
                }
                else
                {
                    isMagnet.Value = 0;
                }
            }
        }
    }

    public bool IsAttackRaise
    {
        get
        {
            return isAttackRaise;
        }
    }

    public float AttackRaiseValue
    {
        get
        {
            return attackRaiseValue;
        }
    }

    public bool IsCooltimeDecrease
    {
        get
        {
            return isCooltimeDecrease;
        }
    }

    public bool IsInvisible
    {
        get
        {
            return isInvisible;
        }
    }

    public bool IsLightning
    {
        get
        {
            return isLightning;
        }
    }

    public bool IsExplosion
    {
        get
        {
            return isExplosion;
        }
    }

    /// <summary>
    /// The public setter changes only the flag, without the MAGNET_END/MAGNET_START broadcast or
    /// the Option_Magnet update that ProcessStoreMagnet and StopStoreMagnet perform.
    /// </summary>
    public bool IsStoreMagnet
    {
        get
        {
            return isStoreMagnet;
        }
        set
        {
            isStoreMagnet = value;
        }
    }

    public bool IsRubyPlus
    {
        get
        {
            return isRubyPlus;
        }
    }

    public bool IsShield
    {
        get
        {
            return isShield;
        }
    }

    /// <summary>
    /// True while berserk or the short invincibility is on; the latter is started by StopBerserk,
    /// by invisibility timing out, by ShieldBreak, or by outside calls to ProcessMiniInvincible.
    /// </summary>
    public bool ShouldBeInvincible
    {
        get
        {
            return IsBerserk || isMiniInvincible;
        }
    }
    #endregion//Properties

    protected bool isInited = false;

    /// <summary>
    /// Runs once per component and later calls return at once. Each managed name gets a new
    /// carrier, false at first, added to SettingController's list and kept in every field whose
    /// keyword the name contains.
    /// </summary>
    public void Init()
    {
        if (isInited == true)
        {
            return;
        }
        isInited = true;

        foreach (string key in globalOptionNamesToMange)
        {
            var cur = new BoolCarrier();
			cur.name = "Option_" + key;
			cur.value = false;
			SettingController.Instance.ListBoolCarrier.Add (cur);
			// Matching is by substring and the checks are not exclusive, so one name can fill more
			// than one field, and a name that matches none is still registered.
			if (key.Contains("StageSale")) {
				this.stageSales = cur;
			}
			if (key.Contains("PartyAttack")) {
				this.partyAttack = cur;
			}
			if (key.Contains("RangeIncrease")) {
				this.rangeIncrease = cur;
			}
			if (key.Contains("KillScoreBonus")) {
				this.killScoreBonus = cur;
			}
			if (key.Contains("AttackRaise")) {
				this.attackRaise = cur;
			}
			if (key.Contains("AttackBonus")) {
				this.AttackBonus = cur;
			}
			if (key.Contains("CriticalRaise")) {
				this.CriticalRaise = cur;
			}
			if (key.Contains("CooltimeDecrease")) {
				this.cooltimeDecrease = cur;
			}
            if (key.Contains("GainExpensiveRuby"))
            {
                this.gainExpensiveRuby = cur;
            }
            if (key.Contains("BerserkRubyBonus"))
            {
                this.berserkRubyBonus = cur;
            }
        }
    }

    /// <summary>
    /// Creates the berserk and magnet values at 0; Update and the IsBerserk/IsMagnet accessors
    /// depend on this.
    /// </summary>
    private void Start()
    {
        isBerserk = new SecureInt(0);
        isMagnet = new SecureInt(0);
    }

    /// <summary>
    /// The SecureInt values get their per-frame Update before the effect timers are checked.
    /// </summary>
    private void Update()
    {
        isMagnet.Update();
        isBerserk.Update();

        ProcessFinishingEffects();
    }

    /// <summary>
    /// Outside the PLAY phase an effect pickup turns into 100 score; the Process methods call this
    /// before their own phase check returns.
    /// </summary>
    private void IgnoredScore()
    {
        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
        {
            ScoreController.Instance.AddScore(100, true);
        }
    }

    /// <summary>
    /// Ready for application time to erase each effect.
    /// </summary>
    private void ProcessFinishingEffects()
    {
        // Each timer checks before it adds the frame time, so an effect ends on the first frame
        // after its elapsed time exceeds its length. With a 3 s length and 0.5 s frames, passed
        // reads 3.5 at the start of the eighth frame, which stops it. Berserk at -1 is skipped
        // entirely.
        if (IsBerserk && berserkPassed != -1)
        {
            if (berserkDurationUsed < berserkPassed)
            {
                StopBerserk();
            }
            berserkPassed += Time.deltaTime;
        }

        // While the store magnet is on, StopMagnet returns at once, so IsMagnet stays true and
        // this check retries every frame; the regular magnet then ends on the first frame after
        // StopStoreMagnet.
        if (IsMagnet)
        {
            if (magnetDurationused < magnetPassed)
            {
                StopMagnet();
            }
            magnetPassed += Time.deltaTime;
        }

        if (isAttackRaise)
        {
            if (attackRaiseDurationused < attackRaisePassed)
            {
                StopAttackRaise();
            }
            attackRaisePassed += Time.deltaTime;
        }

        if (isCooltimeDecrease)
        {
            if (cooltimeDecreaseDurationused < cooltimeDecreasePassed)
            {
                StopCooltimeDecrease();
            }
            cooltimeDecreasePassed += Time.deltaTime;
        }

        if (isInvisible)
        {
            if (invisibleDurationused < invisiblePassed)
            {
                StopInvisible(true);
            }
            invisiblePassed += Time.deltaTime;
        }

        if (isMiniInvincible)
        {
            if (miniInvincibleDurationUsed < miniInivinciblePassed && isMiniInvincible)
            {
                StopMiniInvincible();
            }
            miniInivinciblePassed += Time.deltaTime;
        }

        // Shield and ruby plus are timed only when their serialized length is not -1.
        if (isShield && shieldDuration != -1)
        {
            if (shieldDurationused < shieldPassed)
            {
                StopShield();
            }
            shieldPassed += Time.deltaTime;
        }

        // 계속 사용하는 게 아니라 스토어 아이템!
        // 제한시간이 다르다면 약속되지 않은 방식으로 늘리게 되어버릴 수 있다.
        if (isRubyPlus && rubyPlusDuration != -1)
        {
            if (rubyPlusDurationused < rubyPlusPassed)
            {
                StopRubyPlus();
            }
            rubyPlusPassed += Time.deltaTime;
        }
    }

    /// <summary>
    /// Process to perform bullet effect
    /// </summary>
    public void ProcessBerserk()
    {
        Init();
        // The default length is the serialized base times the option multiplier, e.g. 3 s × 2 = 6
        // s; the multiplier stays 1 until ApplyGlobalOptionValue raises it.
        ProcessBerserk(berserkDuration * BerserkDurationMultiplier);
    }

    /// <summary>
    /// Process to perform a bullet effect during a certain hour
    /// </summary>
    /// <param name="duration"></param>
    public void ProcessBerserk(float duration)
    {
        Init();
        // Called before the phase check, so a berserk triggered outside PLAY only gives 100 score.
        IgnoredScore();
        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
        {
            return;
        }

        // A timed berserk does not extend or restart one already running, while -1 always starts
        // an endless one, even over a running berserk.
        if (IsBerserk == false || duration == -1)
        {
            // Starting berserk first ends magnet, attack raise, cooldown decrease and
            // invisibility; IN_GAME_ALL (15) leaves the store effects running.
            StopEffects(EffectType.IN_GAME_ALL);
            SoundController.Instance.PlayEffect(berserkStartSound);
            VisualizationController.Instance.ShowWhite();

            IsBerserk = true;			// Attack state to be tested.
			HeroController.Instance.BroadcastEffect(EventTypeForAction.BERSERK_START);
            HeroController.Instance.SetBoneAnimationPlayNewClipRestriction(true);

            TileController.Instance.SetOnlyDecoNoHeightChange(true, true, duration, false);

            // For -1 the speed controller runs an endless berserk, and berserkPassed = -1 keeps
            // the frame timer from stopping it; only StopBerserk or StopBerserkNow ends it.
            if (duration == -1)
            {
                SpeedController.Instance.ProcessInfiniteBerserk();
                berserkPassed = -1;
            }
            else
            {
                SpeedController.Instance.ProcessBerserk(duration);
                berserkPassed = 0;	// had a berserk effect is
            }
            berserkDurationUsed = duration;
        }
    }

    /// <summary>
    /// Character to stop the whole bundle.
    /// </summary>
    public void StopBerserk()
    {
        Init();
        SoundController.Instance.PlayEffectIndependant(berserkStopSound, 1f);
        VisualizationController.Instance.ShowWhite();

        // Tile mode is switched off only if it is still on.
        if (TileController.Instance.OnlyDecoNoHeightChange)
        {
            TileController.Instance.SetOnlyDecoNoHeightChange(false, false, 0, false);
        }

        IsBerserk = false;
        // Ending berserk hands over to the short invincibility, so ShouldBeInvincible stays true
        // across the change.
        ProcessMiniInvincible();

		HeroController.Instance.BroadcastEffect(EventTypeForAction.BERSERK_END);
        HeroController.Instance.SetBoneAnimationPlayNewClipRestriction(false);
    }

    public void ProcessBlitzAcceleration()
    {
        Init();
        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
        {
            return;
        }

        // Blitz acceleration reuses the berserk sounds but only broadcasts events; it has no flag
        // or timer here.
        SoundController.Instance.PlayEffect(berserkStartSound);
        HeroController.Instance.BroadcastEffect(EventTypeForAction.BLITZ_ACCELERATION_START);
    }

    public void StopBlitzAcceleration()
    {
        Init();
        SoundController.Instance.PlayEffectIndependant(berserkStopSound, 1f);
        HeroController.Instance.BroadcastEffect(EventTypeForAction.BLITZ_ACCELERATION_END);
    }

    /// <summary>
    /// Performing process of magnetic effects
    /// </summary>
    public void ProcessMagnet()
    {
        Init();
        IgnoredScore();
        // A store magnet blocks the regular magnet, so the regular timer never starts while it is
        // on.
        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY
            || isStoreMagnet == true)
        {
            return;
        }

        IsMagnet = true;
        HeroController.Instance.BroadcastEffect(EventTypeForAction.MAGNET_START);
		// The shared Option_Magnet carrier is switched on only when SettingController finds one
		// under that name.
		BoolCarrier cur = SettingController.Instance.GetBoolCarrierWithName ("Option_Magnet");
		if (cur != null) {
			cur.value = true;
		}

        magnetPassed = 0;
        // The length is the base times the option multiplier: 3 s with a MagnetTime value of 3
        // gives 9 s.
        magnetDurationused = magnetDuration * MagnetTimeMultiplier;
    }

    /// <summary>
    /// Stopping the magnetic effect
    /// </summary>
    public void StopMagnet()
    {
        Init();
        // Regular and store magnet share the MAGNET_END event and the Option_Magnet carrier, so
        // this returns while the store magnet is on instead of switching them off.
        if (isStoreMagnet == true)
        {
            return;
        }

        IsMagnet = false;
		HeroController.Instance.BroadcastEffect(EventTypeForAction.MAGNET_END);
		BoolCarrier cur = SettingController.Instance.GetBoolCarrierWithName ("Option_Magnet");
		if (cur != null) {
			cur.value = false;
		}
    }


    /// <summary>
    /// Execution process to keep invincibility for 1 second on the death of the character.
    /// </summary>
    public void ProcessMiniInvincible()
    {
        Init();
        // Each call resets the elapsed time, so it always gives the full length (1 s by default),
        // and the heroes blink for that long.
        isMiniInvincible = true;

        miniInivinciblePassed = 0;
        miniInvincibleDurationUsed = miniInivincibleDuration;
        HeroController.Instance.BlinkHeroes(miniInivincibleDuration);
    }

    /// <summary>
    /// Cancel of invincibility for a brief moment after death of the character.
    /// </summary>
    public void StopMiniInvincible()
    {
        Init();
        isMiniInvincible = false;
    }

    /// <summary>
    ///Regeneration of character.
    /// </summary>
    public void ProcessResurrection(bool isBoosterResurrection)
    {
        Init();
        // Unlike most effects here, resurrection is also allowed in the TELEPORT phase.
        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY
            && PhaseController.Instance.CurrentGamePhase != GamePhase.TELEPORT)
        {
            return;
        }

        // Records which timed effects are running before any hero is made, so they can be
        // restarted for the recovering party.
        EffectType recoveryEffect = EffectType.NONE;
        if (IsMagnet)
        {
            recoveryEffect |= EffectType.MAGNET;
        }

        if (IsCooltimeDecrease)
        {
            recoveryEffect |= EffectType.COOLTIMEDECREASE;
        }

        if (IsAttackRaise)
        {
            recoveryEffect |= EffectType.ATTACKRAISE;
        }

        if (isBoosterResurrection)
        {
            // A booster resurrection makes heroes with both flags true and does not restart the
            // recorded effects.
            HeroController.Instance.GenerateResurrectingHeroes(true, true, 1);
        }
        else
        {
            // Without a booster, a hero is added only when the party is partly alive: with 3 of 4
            // heroes active one is made, while with 4 of 4 or none active the pickup becomes 100
            // score instead.
            if (HeroController.Instance.ActiveHeroCount < HeroController.Instance.CurrentMaxHeroesCount
            && HeroController.Instance.ActiveHeroCount > 0)	// Party is recovering.
            {
                HeroController.Instance.GenerateResurrectingHeroes(false, false, 1);
                RecoveryEffect(recoveryEffect);
            }
            else
            {
                ScoreController.Instance.AddScore(100, true);
            }
        }

        // Blitz is the Hero character to the attack status possessing the weapon again with Berserk.
        if (ModelManager.Instance.SettingStorage.BlitzModeActive
            && BlitzModeController.Instance.IsBeingAcceleration)
        {
            // Ending and restarting acceleration sends the START event again after the heroes have
            // been generated.
            HeroController.Instance.BroadcastEffect(EventTypeForAction.BLITZ_ACCELERATION_END);
            HeroController.Instance.BroadcastEffect(EventTypeForAction.BLITZ_ACCELERATION_START);
        }

        // When tile mode is off, a booster resurrection turns it on and straight off again within
        // this call.
        if (TileController.Instance.OnlyDecoNoHeightChange == false
            && isBoosterResurrection)
        {
            TileController.Instance.SetOnlyDecoNoHeightChange(true, false, 0, false);
            TileController.Instance.SetOnlyDecoNoHeightChange(false, false, 0, false);
        }
    }

    /// <summary>
    /// Recovery effect.
    /// </summary>
    /// <param name="effectType"></param>
    private void RecoveryEffect(EffectType effectType)
    {
        // Each effect is restarted through its Process method, which sets elapsed time to 0, and
        // the length it had before is written back afterwards. Outside PLAY, as in TELEPORT, each
        // Process call adds 100 score through IgnoredScore and returns without restarting
        // anything.
        if ((effectType & EffectType.MAGNET) == EffectType.MAGNET)
        {
            float tmp = magnetDurationused;
            ProcessMagnet();
            magnetDurationused = tmp;
        }

        if ((effectType & EffectType.COOLTIMEDECREASE) == EffectType.COOLTIMEDECREASE)
        {
            float tmp = cooltimeDecreaseDurationused;
            ProcessCooltimeDecrease();
            cooltimeDecreaseDurationused = tmp;
        }

        // Cooldown decrease and attack raise each stop both when they start, so when both were
        // recorded, this later ProcessAttackRaise ends the cooldown decrease just restarted, and
        // only attack raise remains.
        if ((effectType & EffectType.ATTACKRAISE) == EffectType.ATTACKRAISE)
        {
            float tmp = attackRaiseDurationused;
            ProcessAttackRaise();
            attackRaiseDurationused = tmp;
        }
    }

    /// <summary> 
    /// Weapons available to prepare apply options.
    /// </summary>
    public void ApplyHeroGlobalSettings(ObjectActor actorPossesingWeapons)
    {
        Init();
        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY
            && PhaseController.Instance.CurrentGamePhase != GamePhase.TELEPORT)
        {
            return;
        }

        // Values go back to neutral first because ApplyGlobalOptionValue only ever raises them, so
        // values from an earlier weapon holder would otherwise remain.
        ResetGlobalOptions();

        // Every managed carrier is switched off here, then switched back on only for options this
        // actor can use and for active party bonuses.
        foreach (string key in globalOptionNamesToMange)
        {
			BoolCarrier cur = SettingController.Instance.GetBoolCarrierWithName("Option_" + key);
			if (cur != null) {
				cur.value = false;
			}
        }

        // An actor without SlotToActor keeps the reset values and all managed carriers off, party
        // bonuses included.
        SlotToActor slotToActor = actorPossesingWeapons.GetComponent<SlotToActor>();
        if (slotToActor != null)
        {
            OptionStorage optionStorage = ModelManager.Instance.OptionStorage;
            List<string> options = optionStorage.UsableOptionList(slotToActor.SlotModelToUse.ActorModel, slotToActor.SlotModelToUse.WeaponModel);
            if (options != null
                && options.Count > 0)
            {
                foreach (string key in options)
                {
                    // The numeric part of an option is applied before the carrier for the same key
                    // is switched on; a key with no carrier is skipped.
                    ApplyGlobalOptionValue(key);

					BoolCarrier cur = SettingController.Instance.GetBoolCarrierWithName("Option_" + key);
					if (cur != null) {
						// In story mode an option under an active restriction stays off and is
						// only logged; outside story mode it is always switched on.
						if (ModelManager.Instance.SettingStorage.StoryModeActive) {
							if (ModelManager.Instance.StoryStorage.IsActiveRestrictionType (IngameRestrictionType.Option, key)) {
                                Debug.Log("Party Option Block! " + key);
							} else {
								cur.value = true;
							}
						} else {
							cur.value = true;
						}
					}
                }
            }
            
            // Party bonuses are applied only when the actor has a SlotToActor. Here they are
            // looked up by key with the "Option_" prefix.
            LoadPartyBonusToGlobalSettings();
        }
    }

    private void ResetGlobalOptions()
    {
        BerserkDurationMultiplier = 1;      // Activate Berserk Effect other hours to change your hours a tenfold (default: 3)
        BerserkDurationLevel = 0;           // Activate Berserk Effect Time Multiplier is level. 
        BerserkScoreValue = 1;              // Go Berserk, Score 0.5x Boost (0=no bonus)            
        MagnetTimeMultiplier = 1;           // magnetic time 3x (0=no bonus)       
        selfExplosion = false;              // Attack a sufficiently ignite the fuse bullets
        EvadeChance = 0;                    // Evade means chance.  
    }

    private void ApplyGlobalOptionValue(string hasOptionID)
    {
        OptionStorage optionStorage = ModelManager.Instance.OptionStorage;
        // Without an option storage nothing is applied, and the reset values remain.
        if (optionStorage == null)
        {
            return;
        }

        // Branches are tried in order and only the first match runs; "BerserkScore_2" does not
        // contain "Berserk_", so it falls through to the score branch.
        if (hasOptionID == "Berserk"
            || hasOptionID.Contains("Berserk_"))
        {
            // Each numeric option only raises the current value, so the largest valid one wins:
            // from multiplier 1, options worth 3 and then 2 leave it at 3. The option value is
            // cast to int, dropping any fraction, and the level comes from the same option.
            if (optionStorage.IsValidOption(hasOptionID)
                && BerserkDurationMultiplier < (int)optionStorage.GetInfo(hasOptionID).OptionValue)
            {
                BerserkDurationMultiplier = (int)optionStorage.GetInfo(hasOptionID).OptionValue;
                BerserkDurationLevel = optionStorage.GetInfo(hasOptionID).Level;
            }
        }
        else if (hasOptionID.Contains("BerserkScore"))
        {
            if (optionStorage.IsValidOption(hasOptionID)
                && BerserkScoreValue < (int)optionStorage.GetInfo(hasOptionID).OptionValue)
            {
                BerserkScoreValue = (int)optionStorage.GetInfo(hasOptionID).OptionValue;
            }
        }
        else if (hasOptionID.Contains("MagnetTime"))
        {
            if (optionStorage.IsValidOption(hasOptionID)
                && MagnetTimeMultiplier < (int)optionStorage.GetInfo(hasOptionID).OptionValue)
            {
                MagnetTimeMultiplier = (int)optionStorage.GetInfo(hasOptionID).OptionValue;
            }
        }
        else if (hasOptionID.Contains("Spike"))
        {
            // Spike options switch on the carrier named for them, using the same story-mode
            // restriction rule as the other carrier updates.
            if (optionStorage.IsValidOption(hasOptionID))
            {
				var cur = SettingController.Instance.GetBoolCarrierWithName("Option_" + hasOptionID);
				if (cur != null)
				{
					if (ModelManager.Instance.SettingStorage.StoryModeActive) {
						if (ModelManager.Instance.StoryStorage.IsActiveRestrictionType (IngameRestrictionType.Option, hasOptionID)) {
                            Debug.Log("Party Option Block! " + hasOptionID);
						} else {
							cur.value = true;
						}
					} else {
						cur.value = true;
					}
				}
			}
        }
        else if (hasOptionID.Contains("SelfExplosion"))
        {
            if (optionStorage.IsValidOption(hasOptionID))
            {
                selfExplosion = true;
            }
        }
        else if (hasOptionID.Contains("Evade"))
        {
            // Evade keeps the highest valid chance as a float, without the int cast used above.
            if (optionStorage.IsValidOption(hasOptionID)
                && EvadeChance < optionStorage.GetInfo(hasOptionID).OptionValue)
            {
                EvadeChance = optionStorage.GetInfo(hasOptionID).OptionValue;
            }
        }
    }

    private void LoadPartyBonusToGlobalSettings()
    {
        // Each listed bonus that the party storage reports as active switches on the carrier for
        // its key. These bonuses set only carriers, so the Berserk and BerserkScore bonuses leave
        // the numeric multipliers from ApplyGlobalOptionValue unchanged.
        PartyStorage.PartyBonusType[] targetTypes = new PartyStorage.PartyBonusType[]
        {
			PartyStorage.PartyBonusType.AllBerserk, 		// Berserk.
			PartyStorage.PartyBonusType.AllStep, 			// Step
			PartyStorage.PartyBonusType.BerserkScoreBonus, 	// Go Berserk, Score 0.5x Boost
			PartyStorage.PartyBonusType.PartyAttack, 		// Attack the same party.
			PartyStorage.PartyBonusType.KillScoreBonus, 	// Kill Bonus.
			PartyStorage.PartyBonusType.RangeIncrease, 		// Increase hit range.
			PartyStorage.PartyBonusType.AttackRaise, 		// Attack Bonus and Attack Speed Bonus.
			PartyStorage.PartyBonusType.AttackBonus, 		// Attack Power Bonus.
			PartyStorage.PartyBonusType.CriticalRaise, 		// Critical At random intervals.
			PartyStorage.PartyBonusType.CooltimeDecrease, 	// Shorten cooldown.
            PartyStorage.PartyBonusType.GainExpensiveRuby,  // Increase Ruby obtain rate for Price Ruby.
            PartyStorage.PartyBonusType.BerserkRubyBonus    // Bonus Ruby obtained in Berserk.
        };

        foreach (PartyStorage.PartyBonusType type in targetTypes)
        {
            string key = null;
            if (ModelManager.Instance.PartyStorage.IsActivatedParty(type))
            {
                switch (type)
                {
                    case PartyStorage.PartyBonusType.AllBerserk:
                        key = "Berserk";
                        break;

                    case PartyStorage.PartyBonusType.AllStep:
                        key = "Step";
                        break;

                    case PartyStorage.PartyBonusType.BerserkScoreBonus:
                        key = "BerserkScore";
                        break;

                    case PartyStorage.PartyBonusType.PartyAttack:
                        key = "PartyAttack";
                        break;

                    case PartyStorage.PartyBonusType.KillScoreBonus:
                        key = "KillScoreBonus";
                        break;

                    case PartyStorage.PartyBonusType.RangeIncrease:
                        key = "RangeIncrease";
                        break;

                    case PartyStorage.PartyBonusType.AttackRaise:
                        key = "AttackRaise";
                        break;

                    case PartyStorage.PartyBonusType.AttackBonus:
                        key = "AttackBonus";
                        break;

                    case PartyStorage.PartyBonusType.CriticalRaise:
                        key = "CriticalRaise";
                        break;

                    case PartyStorage.PartyBonusType.CooltimeDecrease:
                        key = "CooltimeDecrease";
                        break;

                    case PartyStorage.PartyBonusType.GainExpensiveRuby:
                        key = "GainExpensiveRuby";
                        break;

                    case PartyStorage.PartyBonusType.BerserkRubyBonus:
                        key = "BerserkRubyBonus";
                        break;
                }

                // A key is set only by a switch case, so a type without a case stays null and is
                // skipped; a missing carrier is skipped as well.
                if (string.IsNullOrEmpty(key) == false)
                {
                    var cur = SettingController.Instance.GetBoolCarrierWithName("Option_" + key);
                    if (cur != null)
                    {
						if (ModelManager.Instance.SettingStorage.StoryModeActive) {
							if (ModelManager.Instance.StoryStorage.IsActiveRestrictionType (IngameRestrictionType.Option, key)) {
                                Debug.Log("Party Option Block! " + key);
							} else {
								cur.value = true;
							}
						} else {
							cur.value = true;
						}
					}
                }
            }
        }
    }

    // You get the Berserk Effect as a success condition.
    public void StopBerserkNow()
    {
        // Pushes the berserk timer past any length, including the -1 endless one, so the next
        // Update calls StopBerserk; the timer only acts on it while IsBerserk is true.
        berserkPassed = float.MaxValue;
        SpeedController.Instance.ProcessStopBerserkNow();
    }

    /// <summary>
    /// to be used in perform processes Shining Star effect
    /// </summary>
    public void ProcessAttackRaise()
    {
        Init();
        IgnoredScore();

        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
        {
            return;
        }

        // Attack raise and cooldown decrease exclude each other: both are stopped, with their END
        // broadcasts, before this one starts. A running attack raise is therefore restarted at
        // full length.
        StopEffects(EffectType.ATTACKRAISE | EffectType.COOLTIMEDECREASE);

        isAttackRaise = true;
		HeroController.Instance.BroadcastEffect(EventTypeForAction.ATTACK_RAISE_START);

        attackRaisePassed = 0;
        attackRaiseDurationused = attackRaiseDuration;
    }

    /// <summary>
    /// To stop the Star Effect
    /// </summary>
    public void StopAttackRaise()
    {
        Init();
        isAttackRaise = false;

		HeroController.Instance.BroadcastEffect(EventTypeForAction.ATTACK_RAISE_END);
    }

    /// <summary>
    /// Processing to reduce characters Weapon Cool-down.
    /// </summary>
    public void ProcessCooltimeDecrease()
    {
        Init();
        IgnoredScore();

        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
        {
            return;
        }

        StopEffects(EffectType.ATTACKRAISE | EffectType.COOLTIMEDECREASE);

        isCooltimeDecrease = true;
        // Unlike attack raise, this also switches the heroes' cooldown mode, which
        // StopCooltimeDecrease turns back off.
        HeroController.Instance.CooltimeDecreaseHeroes(true);

		HeroController.Instance.BroadcastEffect(EventTypeForAction.COOL_TIME_DECREASE_START);

        cooltimeDecreasePassed = 0;
        cooltimeDecreaseDurationused = cooltimeDecreaseDuration;
    }

    /// <summary>
    /// Cancel reduces Weapon Cool-down effect on the character.
    /// </summary>
    public void StopCooltimeDecrease()
    {
        Init();
        isCooltimeDecrease = false;
        HeroController.Instance.CooltimeDecreaseHeroes(false);
        HeroController.Instance.BroadcastEffect(EventTypeForAction.COOL_TIME_DECREASE_END);
    }

    /// <summary>
    /// Perform invincibility effect character process.
    /// </summary>
    public void ProcessInvisible()
    {
        Init();
        IgnoredScore();
        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
        {
            return;
        }

        isInvisible = true;
        // Invisibility shows as heroes at half alpha, and StopInvisible restores alpha 1; starting
        // it stops no other effect, and a repeat call resets its elapsed time.
        HeroController.Instance.ChangedAlphaHeroes(0.5f);

        invisiblePassed = 0;
        invisibleDurationused = invisibleDuration;
    }

    /// <summary>
    /// To cancel the invincibility effect on the character.
    /// </summary>
    public void StopInvisible()
    {
        // External stops pass false, so they do not grant the short invincibility that a timeout
        // gives.
        StopInvisible(false);
    }

    /// <summary>
    /// To cancel the invincibility effect on the character.
    /// </summary>
    /// <param name="isTimeOver">true is time over, false external whether it</param>
    public void StopInvisible(bool isTimeOver)
    {
        Init();
        isInvisible = false;
        // Only the timeout path in ProcessFinishingEffects passes true, which bridges the end of
        // invisibility with the short invincibility.
        if (isTimeOver == true)
        {
            ProcessMiniInvincible();
        }
        HeroController.Instance.ChangedAlphaHeroes(1);
    }

    public void ProcessTime()
    {
        Init();
        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
        {
            return;
        }

        // Passes the negative of PartyTimeItem, so an item value of 5 reaches AddTime as -5.
        ScoreController.Instance.AddTime(-ScoreController.Instance.PartyTimeItem);
		HeroController.Instance.BroadcastEffect(EventTypeForAction.EAT_TIME_ITEM);
    }

    public void ProcessStoreMagnet()
    {
        Init();
        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
        {
            return;
        }

        // The store magnet has no timer here; it lasts until StopStoreMagnet or StopEffects with
        // ALL, and it blocks the regular magnet meanwhile.
        isStoreMagnet = true;
		HeroController.Instance.BroadcastEffect(EventTypeForAction.MAGNET_START);
		BoolCarrier cur = SettingController.Instance.GetBoolCarrierWithName ("Option_Magnet");
		if (cur != null) {
			cur.value = true;
		}
    }

    public void StopStoreMagnet()
    {
        Init();
        // Broadcasts MAGNET_END and clears Option_Magnet even if a regular magnet is still
        // flagged; that one then ends through its own timer or StopMagnet.
        isStoreMagnet = false;
		HeroController.Instance.BroadcastEffect(EventTypeForAction.MAGNET_END);
		BoolCarrier cur = SettingController.Instance.GetBoolCarrierWithName ("Option_Magnet");
		if (cur != null) {
			cur.value = false;
		}
    }

    public void ProcessShield()
    {
        Init();
        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
        {
            return;
        }

        // The shield ends through StopShield, ShieldBreak, StopEffects or, when shieldDuration is
        // not -1, the frame timer.
        isShield = true;
        HeroController.Instance.BroadcastEffect(EventTypeForAction.SHIELD_START);
    }

    public void StopShield()
    {
        isShield = false;
        HeroController.Instance.BroadcastEffect(EventTypeForAction.SHIELD_END);
    }

    /// <summary>
    /// Compared with StopShield, a break also plays its sound, sends SHIELD_BREAK after SHIELD_END
    /// and starts the short invincibility.
    /// </summary>
    public void ShieldBreak()
    {
        isShield = false;
        SoundController.Instance.PlayEffect(shieldBreakSound);
        HeroController.Instance.BroadcastEffect(EventTypeForAction.SHIELD_END);
        HeroController.Instance.BroadcastEffect(EventTypeForAction.SHIELD_BREAK);
        ProcessMiniInvincible();
    }

    public void ProcessRubyPlus()
    {
        Init();
        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
        {
            return;
        }

        isRubyPlus = true;
        HeroController.Instance.BroadcastEffect(EventTypeForAction.RUBY_PLUS_START);
    }

    public void StopRubyPlus()
    {
        isRubyPlus = false;
        HeroController.Instance.BroadcastEffect(EventTypeForAction.RUBY_PLUS_END);
    }

    public void ProcessLightning()
    {
        Init();
        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
        {
            return;
        }

        isLightning = true;
        HeroController.Instance.BroadcastEffect(EventTypeForAction.LIGHTNING);

        // Starting and stopping by method name lets StopCoroutine(string) cancel an earlier run,
        // so a repeat call restarts the 0.6 s window instead of running two.
        StopCoroutine("ShowLightningCoroutine");
        StartCoroutine("ShowLightningCoroutine");
    }

    public void StopLightning()
    {
        StopCoroutine("ShowLightningCoroutine");
        isLightning = false;
    }

    private IEnumerator ShowLightningCoroutine()
    {
        ObjectActor actor = ObjectController.Instance.AddObjectActor("Global_Attack_Lightning");
        // The lightning object is moved 3 units along z from where AddObjectActor placed it.
        actor.transform.position = new Vector3(actor.transform.position.x, actor.transform.position.y, actor.transform.position.z + 3f);
        yield return new WaitForSeconds(0.6f);
        // The flag clears itself 0.6 s later; StopLightning clears it at once and cancels the
        // wait.
        isLightning = false;
    }

    public void ProcessExplosion()
    {
        Init();
        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
        {
            return;
        }

        HeroController.Instance.BroadcastEffect(EventTypeForAction.EXPLOSION);
        isExplosion = true;

        StopCoroutine("ShowExplosionCoroutine");
        StartCoroutine("ShowExplosionCoroutine");
    }

    public void StopExplosion()
    {
        StopCoroutine("ShowExplosionCoroutine");
        isExplosion = false;
    }

    private IEnumerator ShowExplosionCoroutine()
    {
        ObjectActor actor = ObjectController.Instance.AddObjectActor("Global_Attack_Explosion");
        if (actor == null)
            Debug.Log("attack prefab is null");
        // The explosion object is placed at the first hero's position.
        actor.transform.position = HeroController.Instance.FirstHero.transform.position;
        yield return new WaitForSeconds(0.6f);
        isExplosion = false;
    }

    public void ProcessChangedPosition()
    {
        Init();
        if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY)
        {
            return;
        }

        // Repositions the heroes through HeroController; this effect has no flag or timer here.
        HeroController.Instance.ChangedPositionHeroes(false);
    }

    public void StopEffects()
    {
        // ALL (127) runs every Stop branch below, including store magnet, shield and ruby plus;
        // berserk, the short invincibility, lightning and explosion are not stopped here.
        StopEffects(EffectType.ALL);
    }

    public void StopEffects(EffectType effectType)
    {
        // Each branch needs all the bits of its value, so a single store value can stop more than
        // itself: STORE_MAGNET (22) contains 2 and 4 and so also stops attack raise and cooldown
        // decrease.
        if ((effectType & EffectType.MAGNET) == EffectType.MAGNET)
        {
            StopMagnet();
        }

        if ((effectType & EffectType.ATTACKRAISE) == EffectType.ATTACKRAISE)
        {
            StopAttackRaise();
        }

        if ((effectType & EffectType.COOLTIMEDECREASE) == EffectType.COOLTIMEDECREASE)
        {
            StopCooltimeDecrease();
        }

        if ((effectType & EffectType.INVISIBLE) == EffectType.INVISIBLE)
        {
            StopInvisible();
        }

        if ((effectType & EffectType.STORE_MAGNET) == EffectType.STORE_MAGNET)
        {
            StopStoreMagnet();
        }

        if ((effectType & EffectType.STORE_SHIELD) == EffectType.STORE_SHIELD)
        {
            StopShield();
        }

        if ((effectType & EffectType.STORE_RUBY_PLUS) == EffectType.STORE_RUBY_PLUS)
        {
            StopRubyPlus();
        }        
    }
}
