/*
 * Deals one hit of damage from the owner to the target actor, once per target until Reset. The
 * Damage and Critical setters precompute normal and critical damage from hero effects and party
 * bonuses, while LoadSettings reads raw attack and critical values from the slot. ProcessApplying
 * filters by layer and barrier level and scales damage by vanguard and combo multipliers. It then
 * rolls one random number against both the one-turn-kill chance and the critical chance, calls
 * OnAttacked on the target, and may kill the owner.
 */
using UnityEngine;
using System.Collections.Generic;

using Telreto.FxR;


public class ActionGiveDamage : ActionBase 
{
	/// <summary>
	/// Resolved from targetLayerName in Init; it stays 0 when the name is empty.
	/// </summary>
	private int targetLayer;

	protected SecureInt damage;
	private SecureInt originalDamage;
	private SecureInt criticalDamage;
	[SerializeField] private bool isVanguard;			// first acting heroes cause 50% more of damage
	[SerializeField] private float comboDamageRatio;	// at a certain amount of combo, cause more damage (up to 50%)
	[SerializeField] private float oneTurnKillChance;	// as percentage.
	[SerializeField] private bool isPenetrating;
	[SerializeField] private bool isSuperKnockBack;
	[SerializeField] private bool isRecycle;
	private float originalCritical;
	[SerializeField] private int barrierBreakableLevel;
	[SerializeField] private bool shouldDieAfterGivingDamage = false;
	
	[SerializeField] private string targetLayerName = string.Empty;
	protected Vector2 knockBackDegree = new Vector2(10, 30);
	protected Vector2 superKnockBackDegree = new Vector2(10, 45);
	
	[SerializeField]
	protected List<string> strongerAgainstList = new List<string>();
	[SerializeField]
	protected List<NameIntPair> killBonusList = new List<NameIntPair>();
	
	[SerializeField] 
	private int optionCriticalMultiplier = 1;
	
	[SerializeField] private float critical = 50f;
	/// <summary>
	/// Targets already handled since the last Reset, so the same action does not damage one actor
	/// twice.
	/// </summary>
	private readonly List<ObjectActor> actorAttackedPreviously = new List<ObjectActor>();

	public string TargetLayerName
	{
		get
		{
			return targetLayerName;
		}
	}

	public int Damage
	{
		set
		{
			// Init runs first so the damage holders exist before they are written.
			Init();
			originalDamage.Value = value;
			// Critical damage is three times base, multiplied again when optionCriticalMultiplier
			// exceeds 1; e.g. a multiplier of 2 gives a ratio of 6.
			int criticalRatio = 3;

			if ( optionCriticalMultiplier > 1 )
			{
				criticalRatio *= optionCriticalMultiplier;
			}

			if (HeroController.Instance.HeroEffect.IsAttackRaise)
			{
				// Raises the base by a fraction before the branches below; e.g. base 100 with
				// AttackRaiseValue 0.2 becomes 120.
				originalDamage.Value +=
					(int)(originalDamage.Value * HeroController.Instance.HeroEffect.AttackRaiseValue);
			}
			// The three bonus branches exclude each other, and the option raise is checked first;
			// in that branch critical damage does not get the party multiplier.
			if (HeroController.Instance.HeroEffect.IsAttackRaiseOption)
			{
				criticalDamage.Value = originalDamage.Value * criticalRatio;
				damage.Value =
					(int)(originalDamage.Value *
						ModelManager.Instance.PartyStorage.Multiplied(PartyStorage.PartyBonusType.AttackRaise));
			}
			else if (HeroController.Instance.HeroEffect.IsAttackBonus)
			{
				// The flat party bonus is added once to both normal and critical damage, after the
				// critical ratio is applied.
				criticalDamage.Value = (originalDamage.Value * criticalRatio) +
					ModelManager.Instance.PartyStorage.Plus(PartyStorage.PartyBonusType.AttackBonus);
				damage.Value = originalDamage.Value + 
					ModelManager.Instance.PartyStorage.Plus(PartyStorage.PartyBonusType.AttackBonus);

			}
			else
			{
				criticalDamage.Value = originalDamage.Value * criticalRatio;
				damage.Value = originalDamage.Value;
			}
		}
	}

	public bool IsVanguard
	{
		get
		{
			return isVanguard;
		}
		set
		{
			isVanguard = value;
		}
	}
	public float ComboDamageRatio
	{
		get
		{
			return comboDamageRatio;
		}
		set
		{
			comboDamageRatio = value;
		}
	}
	public float OneTurnKillChance
	{
		get
		{
			return oneTurnKillChance;
		}
		set
		{
			oneTurnKillChance = value;
		}
	}
	public bool IsPenetrating
	{
		get
		{
			return isPenetrating;
		}
		set
		{
			isPenetrating = value;
		}
	}
	public bool IsSuperKnockBack
	{
		get
		{
			return isSuperKnockBack;
		}
		set
		{
			isSuperKnockBack = value;
		}
	}
	public bool IsRecycle
	{
		get
		{
			return isRecycle;
		}
		set
		{
			isRecycle = value;
		}
	}
	public List<string> StrongerAgainstList
	{
		get
		{
			return strongerAgainstList;
		}
		set
		{
			strongerAgainstList = value;
		}
	}
	public List<NameIntPair> KillBonusList
	{
		get
		{
			return killBonusList;
		}
		set
		{
			killBonusList = value;
		}
	}
	public int OptionCriticalMultiplier
	{
		get
		{
			// Values below 1 read as 1.
			if( optionCriticalMultiplier < 1 )
			{
				return 1;
			}
			return optionCriticalMultiplier;
		}
		set
		{
			optionCriticalMultiplier = value;
		}
	}
	public float Critical
	{
		get
		{
			return critical;
		}
		set
		{
			// Keeps the unscaled value, while critical holds the party-raised chance.
			originalCritical = value;
			if (HeroController.Instance.HeroEffect.IsCriticalRaise)
			{
				critical = originalCritical *
					ModelManager.Instance.PartyStorage.Multiplied(PartyStorage.PartyBonusType.CriticalRaise);
			}
			else
			{
				critical = originalCritical;
			}
		}
	}
	public int BarrierBreakableLevel
	{
		get
		{
			return barrierBreakableLevel;
		}
		set
		{
			barrierBreakableLevel = value;
			// Negative levels clamp to 0.
			if(barrierBreakableLevel < 0)
			{
				barrierBreakableLevel = 0;
			}
		}
	}
	public bool ShouldDieAfterGivingDamage
	{
		get
		{
			return shouldDieAfterGivingDamage;
		}
		set
		{
			shouldDieAfterGivingDamage = value;
		}
	}

	#region LOAD_INVOKE
	public override void LoadSettings(SlotToActor slotToActor)
	{
		Init();
		if (slotToActor != null)
		{
			// Writes damage and critical directly, without the bonus logic of the Damage and
			// Critical setters.
			damage.Value = (int)slotToActor.GetDictionaryFloat("Actor/Attack");
			critical = slotToActor.GetDictionaryFloat("Actor/Critical");
		}
	}
	#endregion // LOAD_INVOKE

	protected override void ProcessApplying()
	{
		// A target is damaged at most once between Resets. It is recorded before the layer and
		// barrier checks, so a rejected target is not tried again.
		if (actorAttackedPreviously.Contains(targetActor))
		{
			return;
		}

		actorAttackedPreviously.Add(targetActor);

		if (targetActor != null)
		{			
			if(targetActor.gameObject.layer != targetLayer)
			{
				return;
			}
			
			// A barrier whose required breakable level is above barrierBreakableLevel takes no
			// damage.
			if (targetLayerName.Equals("Barrier")
				&& targetActor.GetComponent<ObjectBarrierInteractive>() != null
				&& barrierBreakableLevel < targetActor.GetComponent<ObjectBarrierInteractive>().CanBreakableOptionLevel)
			{
				return;
			}

			float multiplied = Multiply();
			Vector2 knockBackSize;
			knockBackSize = new Vector2();

			if(isSuperKnockBack)
			{
				knockBackSize = superKnockBackDegree;
			}
			else
			{
				knockBackSize = knockBackDegree;
			}
			// Horizontal knockback shrinks as the speed ratio grows; e.g. 10 at ratio 2 gives 5.
			knockBackSize.x /= SpeedController.Instance.SpeedRatio;

			// One roll in the 0 to 100 range drives both the kill-chance test and the critical
			// test.
			float randomCritical = (Random.value * 100);
			if (oneTurnKillChance > 0 && randomCritical < oneTurnKillChance)
			{
				// A one-turn kill passes -1 with the critical flag; outside the PLAY phase the HUD
				// shows it as ignored.
				targetActor.OnAttacked(-1f, true, strongerAgainstList, killBonusList, knockBackSize);
				if( PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY )
				{
					VisualizationController.Instance.ShowIgnoredHUD();
				}
				else
				{
					VisualizationController.Instance.ShowOneTurnKillHUD();
				}
			}
			else if (PhaseController.Instance.CurrentGamePhase == GamePhase.TELEPORT)
			{
				// During teleport the hit also passes -1 with the critical flag.
				targetActor.OnAttacked(-1f, true, strongerAgainstList, killBonusList, knockBackSize);
			}
			else if (randomCritical < critical)
			{
				targetActor.OnAttacked(criticalDamage.Value * multiplied, true, strongerAgainstList, killBonusList, knockBackSize);
			}
			else
			{
				targetActor.OnAttacked(damage.Value * multiplied, false, strongerAgainstList, killBonusList, knockBackSize);
			}
		}
		
		// A penetrating owner survives even when shouldDieAfterGivingDamage is set, and this check
		// runs even with a null target.
		if (ownerActor != null
			&& shouldDieAfterGivingDamage 
			&& isPenetrating == false)
		{
			ownerActor.Die(EventTypeForAction.DYING_ATTACKED);
		}
		
		base.ProcessApplying();
	}
	
	private float Multiply()
	{
		// Multipliers stack: vanguard gives 1.5, and combo gives 1 + combo × ratio/100 capped at
		// 1.5, so the product is at most 2.25. E.g. combo 20 with ratio 2 gives 1.4.
		float multiplied = 1f;
		if (isVanguard)
		{
			multiplied *= 1.5f;
		}
		if (comboDamageRatio > 0)
		{
			int currentCombo = ScoreController.Instance.ScoreModel.Combo;
			float comboBonusRatio = (1 + currentCombo * (comboDamageRatio / 100));
			if (comboBonusRatio > 1.5f)
			{
				comboBonusRatio = 1.5f;
			}
			multiplied *= comboBonusRatio;
		}
		
		return multiplied;
	}
	protected override void Reset()
	{
		base.Reset();
		actorAttackedPreviously.Clear();
	}
	
	protected override void Init()
	{
		// Returns early once isInited is set, so repeated calls from the setters keep the values
		// already written.
		if (isInited == true)
		{
			return;
		}

		damage = new SecureInt(0);
		originalDamage = new SecureInt(0);
		criticalDamage = new SecureInt(0);

		if (targetLayerName != string.Empty)
		{
			targetLayer = LayerMask.NameToLayer(targetLayerName);
		}

		base.Init();
	}
}
