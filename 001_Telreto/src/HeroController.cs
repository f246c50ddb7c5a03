/*
 * Runs the hero party for the game scene. Start calls Init, which builds slot models from the
 * inventory plus one mercenary, spawns one hero actor per usable slot and adds each to the party.
 * The party is currentActiveHeroList, with index 0 as the front hero and the rest as followers.
 * heroInfoList holds the matching slot models, and NumberWhere maps a party position to a slot
 * index. Input methods drive the front hero through short retry coroutines. KillFromParty,
 * GenerateResurrectingHeroes and ChangedPositionHeroes rebuild the party order, hero physics and
 * follow targets. Update calls CheckAnyHeroDead every frame to end the game through
 * PhaseController.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telreto.FxR;
using System;

public class HeroController : MonoBehaviour
{

	public float interval = 80;

	// instance
	private static HeroController instance;
	protected static string lookupName = "HeroController";
	/// <summary>
	/// Finds the controller the first time by GameObject name, which works only because Awake
	/// renames its own object to lookupName. Returns null when no such object exists.
	/// </summary>
	public static HeroController Instance {
		get {
			if(instance == null){
				GameObject go = GameObject.Find (lookupName);
				if(go == null){
					return null; // can only be placed in game scene
				}
				instance = go.GetComponent<HeroController> ();
				return instance;
			}
			return instance;
		}
	}
	private void Awake()
	{
		gameObject.name = lookupName;
	}

	private void OnDestroy(){
		instance = null;
	}

	/// <summary>
	/// Seconds TryAttackCoroutine keeps retrying an attack the front hero cannot make yet.
	/// </summary>
	[SerializeField]
	private float attemptBufferTimeForAttack = 0.1f;
	[SerializeField]
	private float attemptBufferTimeForJump = 0.1f;
	
	/// <summary>
	/// Party order: element 0 is the leader that takes hits and gets input, and later elements
	/// follow it. Methods replace this list with a new one rather than editing it in place.
	/// </summary>
	[SerializeField]
	private List<ObjectActorInteractive> currentActiveHeroList = new List<ObjectActorInteractive>();
	public ObjectActorInteractive FirstHero
	{
		get{
			if(currentActiveHeroList == null){
				return null;
			}
			if(currentActiveHeroList.Count <= 0){
				return null;
			}
			return currentActiveHeroList[0];
		}
	}
	/// <summary>
	/// Returns the slot model of the front hero through NumberWhere(0). The range check here keeps
	/// NumberWhere from returning -1.
	/// </summary>
	public SlotModel FirstHeroSlotModel
	{
		get{
			if(ActiveHeroCount <= currentMaxHeroesCount && ActiveHeroCount > 0 ){
				return heroInfoList[NumberWhere(0)];
			}
			return null;
		}
	}
	/// <summary>
	/// Throws when heroInfoList is empty, because there is no guard.
	/// </summary>
	public SlotModel FirstSlotModel
	{
		get{
			return heroInfoList[0];
		}
	}
	
	/// <summary>
	/// Slot models chosen for this run, with the mercenary slot last. Party heroes are matched to
	/// entries by NumberWhere and by the swaps in ChangedPositionHeroes.
	/// </summary>
	[SerializeField]
	private List<SlotModel> heroInfoList;

	/// <summary>
	/// Target x/z positions by party index, applied in ResetPositionOfHeroes.
	/// </summary>
	[SerializeField]
	private List<Vector3> postionsOfHeroes;
	

	
	/// <summary>
	/// Keeps the story-mode distance game over in CheckAnyHeroDead from firing more than once.
	/// </summary>
	private bool gameOverShowing = false;
	
	/// <summary>
	/// Set to the number of heroes spawned at start, then set to heroInfoList.Count for the rest of
	/// the run. GenerateResurrectingHeroes uses it as the party cap.
	/// </summary>
	private int currentMaxHeroesCount;
	/// <summary>
	/// Set by a booster resurrection. It switches NumberWhere to the other slot mapping.
	/// </summary>
	private bool resurrected;
	/// <summary>
	/// Maps party position target to a heroInfoList index, or -1 when the count is out of range or
	/// target is not below ActiveHeroCount. Example: max 4, 3 active, target 0 gives 4 - 3 + 0 = 1
	/// normally, and 3 - 1 = 2 once resurrected.
	/// </summary>
	private int NumberWhere(int target){
		if( (ActiveHeroCount <= currentMaxHeroesCount) && (ActiveHeroCount - target) > 0 )
		{
			return (resurrected == true)
					? ActiveHeroCount - (target + 1)
					: currentMaxHeroesCount - ActiveHeroCount + target;
		}
		return -1;
	}

	public int ActiveHeroCount
	{
		get{
			if(currentActiveHeroList == null){
				return 0;
			}
			return currentActiveHeroList.Count;
		}
	}
	/// <summary>
	/// true re-enables animation playing. false only sets the flag that blocks playing after the
	/// next landing, so heroes still in the air keep animating until they land.
	/// </summary>
	public bool ShowHeroAnimation{
		set{
			foreach(var hero in currentActiveHeroList)
			{
				if(value){
					hero.ShouldSetDontPlayAfterLanding = false;
					hero.PlayAnimation = true;
				}else{
					hero.ShouldSetDontPlayAfterLanding = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Position of the typical (main) hero within heroInfoList, not within the inventory.
	/// GenerateInitialHeroes computes it.
	/// </summary>
	public int HeroInfoListTypicalIndex
	{
		get{
			return heroInfoListTypicalIndex;
		}
		set{
			heroInfoListTypicalIndex = value;
		}
	}
	public int CurrentMaxHeroesCount
	{
		get{
			return currentMaxHeroesCount;
		}
	}

	/// <summary>
	/// Setter only. GenerateResurrectingHeroes sets it to true for booster resurrections, which
	/// changes the NumberWhere mapping.
	/// </summary>
	public bool Resurrcted
	{
		set{
			resurrected = value;
		}
	}

	public float AttemptBufferTimeForJump
	{
		get{
			return attemptBufferTimeForJump;
		}
	}
	
	
	private int heroInfoListTypicalIndex;
	float attemptBufferPassedForAttack;
	float attemptBufferPassedForJump;
	/// <summary>
	/// Followers in party order, right-aligned, with the front hero excluded. SetJumpingTargetList
	/// fills it, and the JumpingTarget coroutines use it.
	/// </summary>
	ObjectActorInteractive[] jumpingTargetList = null;
	/// <summary>
	/// Kept so that TryJump can stop the previous buffered jump before it starts a new one.
	/// </summary>
	private Coroutine tryJumpCoroutine;
		
	[SerializeField]
	private CameraFollowingFirstCharacter cameraFollower;

	[SerializeField]
	private HeroEffect heroEffect;
	public HeroEffect HeroEffect
	{
		get{
			return heroEffect;
		}
	}

	// for fever time or other consideration, we define invincible here.
	public bool IsInvincible
	{
		get{
			if(heroEffect.ShouldBeInvincible ||
			   heroEffect.IsInvisible ||
			   PhaseController.Instance.CurrentGamePhase == GamePhase.TIMEOVER ||
			   PhaseController.Instance.CurrentGamePhase == GamePhase.TELEPORT ||
			   PhaseController.Instance.CurrentGamePhase == GamePhase.DIALOG ||
			   PhaseController.Instance.CurrentGamePhase == GamePhase.FINAL
			){
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Does nothing while berserk is active. Otherwise it flags time end, stops effects and idles
	/// the party. MoveHeroes undoes only the time-end flag and the animation, and it does not
	/// restart effects.
	/// </summary>
	public void StopHeroes(){
		if(heroEffect.IsBerserk){
			return;
		}
		SpeedController.Instance.HasTimeEnd = true;
		heroEffect.StopEffects();
		Instance.BroadcastEffect(EventTypeForAction.IDLE);
		Instance.ShowHeroAnimation = false;
	}

	public void MoveHeroes(){
		SpeedController.Instance.HasTimeEnd = false;
		Instance.ShowHeroAnimation = true;
	}
	
	/// <summary>
	/// Blinks in 0.25 s steps. The count is truncated, so a duration of 1.1 gives 4 blinks.
	/// </summary>
	public void BlinkHeroes(float duration)
	{
		foreach(ObjectActorInteractive hero in currentActiveHeroList)
		{
			ObjectBoneSystem boneSystem = hero.GetComponentInChildren<ObjectBoneSystem> ();
			if(boneSystem != null){
				boneSystem.DoBlink (0.25f, (int)(duration / 0.25f));
			}
		}
	}
	
	public void CooltimeDecreaseHeroes(bool isCooltimeDecrease)
	{
		foreach(ObjectActorInteractive hero in currentActiveHeroList)
		{
			hero.CooltimeDecrease (isCooltimeDecrease);
		}
	}
	
	public void ChangedAlphaHeroes(float value)
	{ 
		foreach(ObjectActorInteractive hero in currentActiveHeroList)
		{
			ObjectBoneSystem boneSystem = hero.GetComponentInChildren<ObjectBoneSystem> ();
			if(boneSystem != null){
				boneSystem.DoChangedAlpah (value);
			}
		}
	}
	
	public void ChangedDieHeroes()
	{
		foreach(ObjectActorInteractive hero in currentActiveHeroList)
		{
			hero.BroadcastEvent(EventTypeForAction.DYING_BARRIER, true);
		}
	}
	
	/// <summary>
	/// Sets speed only on heroes that are grounded and have physics. It returns false if any hero
	/// was skipped, but the others still get the speed. An empty party returns true.
	/// </summary>
	public bool AddSpeedHeroesOnGround(Vector2 speed)
	{
		bool result = true;
		foreach(ObjectActorInteractive hero in currentActiveHeroList)
		{
			if(hero.PhysicsForActor != null && 
				hero.PhysicsForActor.IsOnGround)
			{
				hero.PhysicsForActor.XSpeed = speed.x;
				hero.PhysicsForActor.YSpeed = speed.y;
			}else{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Init is idempotent, so another caller may run it before Start. The HUD elements of every
	/// inactive game mode are then hidden.
	/// </summary>
	private void Start()
	{
		Init ();		
		if(!ModelManager.Instance.SettingStorage.hellModeActive) {
			VisualizationController.Instance.HideTimeProgress ();
		}
		if(!ModelManager.Instance.SettingStorage.BlitzModeActive) {
			VisualizationController.Instance.HideBlitzTimeProgress ();
		}
		if(!ModelManager.Instance.SettingStorage.StoryModeActive) {
			StoryVisualizationController.Instance.HideRewardProgress ();
		}
		
	}
	
	private bool isInited = false;
	public void Init()
	{
		if(isInited) {
			return;
		}
		isInited = true;
		
		GenerateInitialHeroes ();
		GenerateOutGameItem ();
	}

	private void Update()
	{
		CheckAnyHeroDead ();
	}
	
	/// <summary>
	/// Heroes are spawned first, then given slots, then added to the party. AddToParty puts each
	/// new hero at the front, so the last spawned hero leads.
	/// </summary>
	private void GenerateInitialHeroes()
	{
		List<ObjectActor> heroActorList = new List<ObjectActor> ();

		heroInfoList = GetSlotsToUse ();
		if(ModelManager.Instance.SettingStorage.StoryModeActive &&
		   ModelManager.Instance.StoryStorage.IsActiveRestrictionType(IngameRestrictionType.Weapon)) {
			heroInfoList = SettingForStoryMode (heroInfoList);
		}
		
		// Limited by the remaining lives in the score model and by the number of available slots.
		currentMaxHeroesCount = Mathf.Min (ScoreController.Instance.ScoreModel.Alive, heroInfoList.Count);
		for(int i = 0; i < currentMaxHeroesCount; i++)
		{
			ObjectActor actor = ObjectController.Instance.AddObjectActor("Hero");
			heroActorList.Add(actor);
		}
		
		for(int i = 0; i < currentMaxHeroesCount; i++)
		{
			ObjectActor actor = heroActorList[i];
			if(actor != null){
				// When RevivalUse is 0, hero i gets slot Count-i-1. After the reversal by
				// AddToParty, party position j then holds slot Count-max+j, which is the mapping
				// NumberWhere uses while not resurrected.
				if(ScoreController.Instance.ScoreModel.RevivalUse != 0){
					SetHeroObjectActor (heroInfoList, actor, i);
				}else{
					SetHeroObjectActor (heroInfoList, actor, heroInfoList.Count - i - 1);
				}
			}
		}
		
		for(int i = 0; i < currentMaxHeroesCount; i++)
		{
			if(heroActorList[i] != null){
				ObjectActorInteractive interactiveActor = heroActorList[i] as ObjectActorInteractive;
				AddToParty (interactiveActor);
			}
		}

		// Must run before currentMaxHeroesCount is reassigned below, because the array is
		// sized from it when first allocated.
		SetJumpingTargetList ();
		BroadcastEffect (EventTypeForAction.RESURRECT);
		BroadcastEffect (EventTypeForAction.EAT_RESURRECT_ITEM);
		
		currentMaxHeroesCount = heroInfoList.Count;

		// Starts at party position 1, so the front hero is left to player input. The coroutine
		// restarts itself for as long as the component runs.
		if(heroEffect.IsPartyAttack)
		{
			StartCoroutine(PartyAttackCoroutine (1));
		}

		// GetSlotsToUse drops inventory slots without an actor, so every empty slot before the
		// typical slot shifts its index down. Example: Typical_Slot 3 with slots 0 and 2 empty
		// gives index 1.
		HeroInfoListTypicalIndex = ModelManager.Instance.UserDataStorage.Typical_Slot;
		for(int i = 0; i < ModelManager.Instance.InventoryStorage.SlotList.Count; i++)
		{
			if(i == ModelManager.Instance.UserDataStorage.Typical_Slot){
				break;
			}
			if(ModelManager.Instance.InventoryStorage.SlotList[i].ActorModel == null){
				HeroInfoListTypicalIndex = HeroInfoListTypicalIndex - 1;
			}
		}
	}
	
	/// <summary>
	/// Applies the consumable items that were flagged as bought before the run.
	/// </summary>
	private void GenerateOutGameItem(){
		if(ModelManager.Instance.GamePlayStorage.MagnetItemApply)
		{
			heroEffect.ProcessStoreMagnet ();
		}
		if(ModelManager.Instance.GamePlayStorage.ShieldItemApply)
		{
			heroEffect.ProcessShield ();
		}
		if(ModelManager.Instance.GamePlayStorage.RubyplusItemApply)
		{
			heroEffect.ProcessRubyPlus ();
		}
	}
	
	/// <summary>
	/// this method generate resurrecting heroes
	/// </summary>
	/// <param name="isBoosterResurrection">this come if booster is last booster booster is dead is true </param>
	/// <param name="typicalResurrection">typical hero come is IT HAS </param>
	/// <param name="amount">Amount.</param>
	public void GenerateResurrectingHeroes(bool isBoosterResurrection, bool typicalResurrection, int amount)
	{
		if(isBoosterResurrection) {
			foreach(var hero in currentActiveHeroList){ hero.DieWithOutEvents(); } currentActiveHeroList.Clear();  Resurrcted = true;
		}
		int heroesToResurrect = currentMaxHeroesCount - ActiveHeroCount;
		
		foreach(ObjectActorInteractive actor in currentActiveHeroList){ if(actor.IsDying){ heroesToResurrect ++; } }

		if(heroesToResurrect == 0){ return; }
		
		amount = Mathf.Min (heroesToResurrect, amount);
		if(typicalResurrection){ amount = 1; } //typical will not generate hero more than 1

		int temp = heroesToResurrect; 
		List<ObjectActor> heroActorList = new List<ObjectActor> ();
		for(int i = 0; i < amount; i++)
		{
			ObjectActor actor = ObjectController.Instance.AddObjectActor("Hero");
			heroActorList.Add (actor);
			
			
			if(ScoreController.Instance.ScoreModel.RevivalUse != 0){
				if(typicalResurrection){
					SetHeroObjectActor (heroInfoList, actor, HeroInfoListTypicalIndex);
				}else{
					// With RevivalUse 0, Count 4 and temp 3, i = 0..2 gives slots 2, 1, 0. After
					// each new hero is put at the front, the party order becomes 0, 1, 2, then the
					// survivor.
					SetHeroObjectActor (heroInfoList, actor, heroInfoList.Count - temp + i);
				}
			}else{
				SetHeroObjectActor (heroInfoList, actor, temp - i - 1);
			}
		}

		for(int i = 0; i < amount; i++)
		{
			if(heroActorList[i] != null)
			{
				ObjectActorInteractive interactiveActor = heroActorList[i] as ObjectActorInteractive;
				AddToParty (interactiveActor);
			}
		}

		SetJumpingTargetList ();
		
		// The new heroes were put at the front of the list, so the first amount entries are
		// exactly the ones spawned here.
		for(int i = 0; i < amount; i++){
			ObjectBoneSystem boneSystem = currentActiveHeroList[i].GetComponentInChildren<ObjectBoneSystem> ();
			boneSystem.PlayMasterClip();
		}
		
		BroadcastEffect (EventTypeForAction.RESURRECT);
		BroadcastEffect (EventTypeForAction.EAT_RESURRECT_ITEM);
		

		if(isBoosterResurrection && VisualizationController.Instance != null) {
			VisualizationController.Instance.ShowHitWarning (false, new Color (0, 0, 0, 0));
		}
		
		// Turned off here, after the new heroes have joined.
		heroEffect.IsStoreMagnet = false;
	}
	
	/// <summary>
	/// Ignores null and heroes already in the party. The new hero takes the current leader's place,
	/// vertical speed and jump count and becomes the non-following leader. The old leader becomes a
	/// follower.
	/// </summary>
	public void AddToParty(ObjectActorInteractive actor)
	{
		if(actor != null && !currentActiveHeroList.Contains (actor)){

			ObjectActorInteractive frontActor= FirstHero;
			if(frontActor != null){
				actor.transform.position = frontActor.transform.position;

				ObjectPhysics aPhysics = actor.GetComponent<ObjectPhysics>();
				ObjectPhysics frontPhysics = frontActor.GetComponent<ObjectPhysics>();
				
				if(aPhysics != null){
					aPhysics.IsFollowing = false;
					if(frontPhysics != null){
						aPhysics.YSpeed = frontPhysics.YSpeed;
						actor.JumpCount = frontActor.JumpCount;
					}
				}
				if(frontPhysics != null){
					frontPhysics.IsFollowing = true;
				}
			}
			
			// Each hero's jump and attack reserves point at the hero directly behind it. The new
			// leader's reserves therefore point at the old leader, which is now second.
			foreach(ActionJumpReserve reserve in actor.GetComponentsInChildren<ActionJumpReserve> ())
			{
				reserve.TargetActor = frontActor;
			}
			
			foreach(ActionAttackReserve reserve in actor.GetComponentsInChildren<ActionAttackReserve> ())
			{
				reserve.TargetActor = frontActor;
			}
			
			// Builds a new list with the new hero first instead of inserting into the old one.
			List<ObjectActorInteractive> newList = new List<ObjectActorInteractive>();
			newList.Add(actor);
			newList.AddRange(currentActiveHeroList);
			
			currentActiveHeroList = newList;
			ResetPositionOfHeroes();

			if(currentActiveHeroList.Count !=0)
			{
				heroEffect.ApplyHeroGlobalSettings(currentActiveHeroList[0]);
			}
			// After a join, the in-game effects are stopped and the new leader gets a short
			// invincibility.
			heroEffect.StopEffects (HeroEffect.EffectType.IN_GAME_ALL);
			heroEffect.ProcessMiniInvincible();
		}
	}
	
	/// <summary>
	/// Swaps the first two heroes, or shuffles all of them. Each party position keeps its world
	/// position, vertical speed and jump count, so only which hero stands there changes. Follow
	/// flags, reserve targets, slot models and jump targets are rebuilt to match.
	/// </summary>
	public void ChangedPositionHeroes(bool isRandom)
	{
		if(ActiveHeroCount <= 1) { return; }

		Vector3[] positions = new Vector3[ActiveHeroCount];
		float[] yspeeds = new float[ActiveHeroCount];
		int[] jumpCount = new int[ActiveHeroCount];
		
		for(int i = 0; i < ActiveHeroCount; i++)
		{
			positions[i] = currentActiveHeroList[i].transform.position;
			jumpCount[i] = currentActiveHeroList[i].JumpCount;		
			ObjectPhysics aPhysics = currentActiveHeroList[i].GetComponent<ObjectPhysics>();
			aPhysics.IsFollowing = false;
			yspeeds[i] = aPhysics.YSpeed;
			
			foreach(ActionJumpReserve reserve in currentActiveHeroList[i].GetComponentsInChildren<ActionJumpReserve> ())
			{
				reserve.TargetActor = null;
			}
			
			foreach(ActionAttackReserve reserve in currentActiveHeroList[i].GetComponentsInChildren<ActionAttackReserve> ())
			{
				reserve.TargetActor = null;
			}
		}
		
		if(isRandom)
		{
			// Assumes the active heroes' slots are the last ActiveHeroCount entries of
			// heroInfoList.
			int slotOffset = heroInfoList.Count - currentActiveHeroList.Count;
			List<ObjectActorInteractive> heroesBefore = new List<ObjectActorInteractive>(currentActiveHeroList);
			List<SlotModel> slotsBefore = heroInfoList.GetRange(slotOffset, currentActiveHeroList.Count);
			currentActiveHeroList.Shuffle();
			// Each slot model follows its hero to the hero's new party position.
			for(int i = 0; i < currentActiveHeroList.Count; i++)
			{
				heroInfoList[slotOffset + i] = slotsBefore[heroesBefore.IndexOf(currentActiveHeroList[i])];
			}
		}else{
			// Swaps the front two heroes and their two slot entries at the start of the active
			// tail.
			ObjectActorInteractive temp = currentActiveHeroList[0];
			currentActiveHeroList[0] = currentActiveHeroList[1];
			currentActiveHeroList[1] = temp;
		
			SlotModel temps = heroInfoList[heroInfoList.Count - currentActiveHeroList.Count];
			heroInfoList[heroInfoList.Count - currentActiveHeroList.Count] = heroInfoList[heroInfoList.Count - currentActiveHeroList.Count + 1];
			heroInfoList[heroInfoList.Count - currentActiveHeroList.Count + 1] = temps;
		}
		
		for(int i = 0; i < ActiveHeroCount; i++)
		{
			currentActiveHeroList[i].transform.position = positions[i];
			currentActiveHeroList[i].JumpCount = jumpCount[i];

			ObjectPhysics aPhysics = currentActiveHeroList[i].GetComponent<ObjectPhysics>();
			// Only the leader moves freely. Every other hero follows, and each hero except the
			// last points its reserves at the next one.
			if(i != 0){
				aPhysics.IsFollowing = true;
			}
			aPhysics.YSpeed = yspeeds[i];
			if(i != ActiveHeroCount - 1)
			{
				foreach(ActionJumpReserve reserve in currentActiveHeroList[i].GetComponentsInChildren<ActionJumpReserve> ())
				{
					reserve.TargetActor = currentActiveHeroList[i+1];
				}
				foreach(ActionAttackReserve reserve in currentActiveHeroList[i].GetComponentsInChildren<ActionAttackReserve> ())
				{
					reserve.TargetActor = currentActiveHeroList[i+1];
				}
			}
		}
		
		ResetPositionOfHeroes();
		heroEffect.ApplyHeroGlobalSettings(currentActiveHeroList[0]);
		heroEffect.StopEffects();
		heroEffect.ProcessMiniInvincible();

		SetJumpingTargetList ();
		
		Instance.BroadcastEffect (EventTypeForAction.CHANGED_POSITION);
	}
	

	/// <summary>
	/// Order of checks: invincibility ignores the hit, then a shield absorbs it, then evasion.
	/// EvadeChance is a percentage compared with a roll from 0 to 100, so 25 evades about a quarter
	/// of hits. Evasion also calls ShieldBreak. If all checks fail, the front hero dies and the
	/// next hero leads.
	/// </summary>
	public void KillFromParty(EventTypeForAction dieReason)
	{
		if(IsInvincible){ return; }
		if(heroEffect.IsShield){ heroEffect.ShieldBreak (); return;	}

		float rand = UnityEngine.Random.value * 100;
		if(heroEffect.EvadeChance > 0 && rand < heroEffect.EvadeChance)
		{
			heroEffect.ShieldBreak();
			if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY){
				VisualizationController.Instance.ShowIgnoredHUD();
			}else{
				VisualizationController.Instance.ShowEvadeHUD();
			}
			return;
		}
		
		// Berserk is ended and clip-change restriction lifted before the front hero dies.
		if(currentActiveHeroList.Count > 0){
			BroadcastEffect(EventTypeForAction.BERSERK_END);
			SetBoneAnimationPlayNewClipRestriction (false);
			ObjectActorInteractive frontActor = FirstHero;
			if(frontActor!=null){
				frontActor.Die(dieReason);
				if(dieReason == EventTypeForAction.DYING_BARRIER ||
			   		dieReason == EventTypeForAction.DYING_ATTACKED)
				{
					// Self-explosion triggers only on barrier or attack deaths. Outside PLAY, or
					// while an explosion is already running, the game shows the ignored HUD
					// instead.
					if(heroEffect.IsSelfExplosion)
					{
						if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY ||
						   Instance.HeroEffect.IsExplosion)
						{
							VisualizationController.Instance.ShowIgnoredHUD();
						}
						else
						{
							heroEffect.ProcessExplosion();
						}
					}
				}
			}
			// The second hero becomes leader. It stops following, takes the dead leader's vertical
			// speed and height, and drops queued actions.
			ObjectActorInteractive bodyguard = null;
			if(currentActiveHeroList.Count >1){
				bodyguard = currentActiveHeroList[1];
			}
			
			if(bodyguard != null ){
				ObjectPhysics aPhysics = bodyguard.GetComponent<ObjectPhysics>();
				if(aPhysics != null)
				{
					aPhysics.IsFollowing = false;
				}
				if(frontActor != null)
				{
					ObjectPhysics frontPhysics = frontActor.GetComponent<ObjectPhysics>();
					aPhysics.YSpeed = frontPhysics.YSpeed;
				}
				if(frontActor != null)
				{
					bodyguard.transform.position = new Vector3(bodyguard.transform.position.x,
				                                          frontActor.transform.position.y,
				                                          bodyguard.transform.position.z);
				}
				bodyguard.AbortActions();
			}
			
			// Reserve targets are not reset here. Each survivor still points at the hero that was
			// behind it, which is still behind it after the front is removed.
			List<ObjectActorInteractive> newList = new List<ObjectActorInteractive>();
			foreach(ObjectActorInteractive actor in currentActiveHeroList)
			{
				if(actor != frontActor)
				{
					newList.Add(actor);
				}
			}
			currentActiveHeroList = newList;
	
			// Each follower snaps to the height of the hero ahead of it and drops its queued
			// actions, so the chain re-forms from the new leader.
			for(int i = 1; i < currentActiveHeroList.Count; i++)
			{
				currentActiveHeroList[i].transform.position = new Vector3(currentActiveHeroList[i].transform.position.x,
				                                                     currentActiveHeroList[i-1].transform.position.y,
				                                                     currentActiveHeroList[i].transform.position.z);
				
				currentActiveHeroList[i].AbortActions();
			}
			
			ResetPositionOfHeroes();
	
			if(currentActiveHeroList.Count != 0){
				heroEffect.ApplyHeroGlobalSettings(currentActiveHeroList[0]);
			}
			heroEffect.StopEffects();
			heroEffect.ProcessMiniInvincible();
			
			SetJumpingTargetList ();
			
			// acceleration issue
			if(ModelManager.Instance.SettingStorage.BlitzModeActive && 
			    BlitzModeController.Instance.IsBeingAcceleration)
			{
				BroadcastEffect(EventTypeForAction.BLITZ_ACCELERATION_START);
			}
		}
		
		// The combo ends on every hit that is not ignored, shielded or evaded, including the one
		// that empties the party.
		ScoreController.Instance.StopCombo();
		if(currentActiveHeroList.Count == 0)
		{ 
			if(PhaseController.Instance.IsNonPlayingStatusAvail){
				PhaseController.Instance.endReason = EndReason.DIE_ALL;
				PhaseController.Instance.SetGameOver();
				if(VisualizationController.Instance != null){
					VisualizationController.Instance.ShowHitWarning (true, new Color (0.4f, 0.4f, 0.4f, 0.4f));
				}
			}
		}
		else
		{
			if(VisualizationController.Instance != null){
				VisualizationController.Instance.ShowHitWarningAnimation (true);
			}
		}
	}

	/// <summary>
	/// Runs every frame. Any hero that is dying or inactive ends the game as a fall, whenever
	/// PhaseController allows a non-playing state.
	/// </summary>
	private void CheckAnyHeroDead()
	{
		foreach(ObjectActorInteractive actor in currentActiveHeroList)
		{
			if(actor.IsDying || !actor.gameObject.activeInHierarchy)
			{
				if(PhaseController.Instance.IsNonPlayingStatusAvail){
					PhaseController.Instance.endReason = EndReason.DIE_FALL;
					actor.BroadcastEvent(EventTypeForAction.DYING_ANYWAY, true);
					PhaseController.Instance.SetGameOver();
					if(VisualizationController.Instance != null){
						VisualizationController.Instance.ShowHitWarning (true, new Color (0.4f, 0.4f, 0.4f, 0.4f));
					}
				}
			}
		}
		
		// The body of each mode-end loop runs once per active hero in that frame, and it does
		// nothing when the party is empty.
		if(ModelManager.Instance.SettingStorage.hellModeActive &&
			ScoreController.Instance.IsTimeOver)
		{
			foreach(ObjectActorInteractive actor in currentActiveHeroList)
			{
				Instance.HeroEffect.StopBerserkNow();
				TileController.Instance.SetOnlyDecoNoHeightChange(true, false, 0f, true);
				PhaseController.Instance.endReason = EndReason.DIE_FALL;
				HellModeController.Instance.ProcessHellModeEnd();
			}
		}
		if(ModelManager.Instance.SettingStorage.BlitzModeActive &&
			ScoreController.Instance.IsTimeOver)
		{
			foreach(ObjectActorInteractive actor in currentActiveHeroList)
			{
				Instance.HeroEffect.StopBerserkNow();
				TileController.Instance.SetOnlyDecoNoHeightChange(true, false, 0f, true);
				PhaseController.Instance.endReason = EndReason.DIE_FALL;
				BlitzModeController.Instance.ProcessBlitzModeEnd();
			}
		}
		// gameOverShowing makes this branch fire only once per run.
		if(ModelManager.Instance.SettingStorage.StoryModeActive &&
			ScoreController.Instance.IsDistanceOver && !gameOverShowing)
		{
			gameOverShowing = true;
			Instance.HeroEffect.StopBerserkNow();
	
			PhaseController.Instance.endReason = EndReason.DIE_FALL;
			PhaseController.Instance.SetGameOver();

		}
	}
	
	/// <summary>
	/// Moves each hero to its configured x/z position and keeps its height. Heroes past the end of
	/// postionsOfHeroes are left where they are, and a null entry stops the loop. The camera is
	/// then retargeted to the current leader.
	/// </summary>
	private void ResetPositionOfHeroes()
	{
		for(int i=0; i < currentActiveHeroList.Count; i++)
		{
			if(currentActiveHeroList[i]==null) { return; }
			
			if(i < postionsOfHeroes.Count)
			{
				currentActiveHeroList[i].transform.position=new Vector3(postionsOfHeroes[i].x,
				                                                   currentActiveHeroList[i].transform.position.y,
				                                                   postionsOfHeroes[i].z);
			}
		}
		
		cameraFollower.ChangeTarget();
	}
	
	/// <summary>
	/// An index at or beyond the list size leaves the actor's slot unchanged.
	/// </summary>
	private void SetHeroObjectActor(List<SlotModel> slotList, ObjectActor heroActor, int index)
	{
		SlotToActor slot = heroActor.gameObject.GetComponentInChildren<SlotToActor>();
		if(slot!=null && index < slotList.Count)
		{
			slot.ApplyModelInfo(slotList[index]);
		}
	}
	
	/// <summary>
	/// for hero
	/// </summary>
	/// <returns>list of the SlotModel</returns>
	public static List<SlotModel> GetSlotsToUse()
	{
		List<SlotModel> resultSlotList = null;

		List<SlotModel> listForHeros = ModelManager.Instance.InventoryStorage.SlotList;

		if(listForHeros.Count == 0){
			resultSlotList = ResourceManager.Instance.LoadTestHeroModelList();
			return resultSlotList;
		}
		
		resultSlotList = new List<SlotModel> ();
		
		for(int i = 0; i < listForHeros.Count; i++)
		{
			GameObject slotHeroGameObject= new GameObject("tmpSlotHero" + i); 
			SlotModel slotHero = slotHeroGameObject.AddComponent<SlotModel>();
			slotHero.Id = listForHeros[i].Id;
			slotHero.WeaponModel = listForHeros[i].WeaponModel;
			slotHero.ActorModel = listForHeros[i].ActorModel;
			if(slotHero.ActorModel != null && slotHero.WeaponModel == null)
			{
				slotHero.WeaponModel = ResourceManager.Instance.LoadEmptySlotHeroModel().WeaponModel;
			}
			
			if(slotHero!=null && slotHero.ActorModel != null && slotHero.WeaponModel!= null)
			{
				resultSlotList.Add(slotHero);
			}
		}
		
		//Add merc logic.
		GameObject mercGO = new GameObject("tmpSlotMerc"); 
		SlotModel mercSlot = mercGO.AddComponent<SlotModel>();
		
			FriendModel merc = null;
			if(ModelManager.Instance.SettingStorage.SelectedFriend != null){
				merc = ModelManager.Instance.FriendsStorage[ModelManager.Instance.SettingStorage.SelectedFriend];
			}
			if(merc != null)
			{
				if(merc.Slot != null){
					mercSlot.Id = merc.Slot.Id;
					mercSlot.WeaponModel = merc.Slot.WeaponModel;
					mercSlot.ActorModel = merc.Slot.ActorModel;
				}
			}else{
				var validFriends = ModelManager.Instance.FriendsStorage.AppFriends.Where(n => n.IsValid == true);
				if(validFriends.Count() != 0) // if there is valid friends
				{
					merc = validFriends.ElementAt(UnityEngine.Random.Range(0, validFriends.Count()));
					if(merc != null && merc.Slot != null){
						mercSlot.Id = merc.Slot.Id;
						mercSlot.WeaponModel = merc.Slot.WeaponModel;
						mercSlot.ActorModel = merc.Slot.ActorModel;
					}
				}
			}
			if(merc == null || merc.Slot == null){
					string npcRank = LocalizationManager.Instance.GetNPCRank();
					
					mercSlot = ResourceManager.Instance.LoadInstructorSlotHeroModel(npcRank);
			}
			resultSlotList.Add (mercSlot);
		return resultSlotList;
	}
	
	/// <summary>
	/// Replaces, in place, every weapon whose type name is listed in the selected story's
	/// restriction values with the empty weapon.
	/// </summary>
	private List<SlotModel> SettingForStoryMode(List<SlotModel> resultSlotList)
	{
		foreach(SlotModel s in resultSlotList)
		{
			if(s.WeaponModel != null && 
				ModelManager.Instance.StoryStorage.SelectedStoryModel.RestrictionValues.Contains(s.WeaponModel.type.ToString()))
			{
				s.WeaponModel = ResourceManager.Instance.LoadEmptySlotHeroModel().WeaponModel;
			}
		}

		return resultSlotList;
	}

	public void AttackInput()
	{
		if (currentActiveHeroList.Count <= 0) {  return;}

		if (currentActiveHeroList[0] != null) {TryAttack();}
	}


	private void TryAttack()
	{
		StopCoroutine ("TryAttackCoroutine");
		StartCoroutine(TryAttackCoroutine ());
	}

	/// <summary>
	/// Retries every frame until the front hero can attack while berserk is off, for up to
	/// attemptBufferTimeForAttack seconds. At 60 fps the default 0.1 s is about six frames, so an
	/// early tap still lands.
	/// </summary>
	private IEnumerator TryAttackCoroutine()
	{
		attemptBufferPassedForAttack = 0;
		while(attemptBufferPassedForAttack < attemptBufferTimeForAttack) {
			if(currentActiveHeroList.Count <= 0){
				break;
			}
			if(currentActiveHeroList[0] != null &&
				currentActiveHeroList[0].IsAttackAvail &&
				!heroEffect.IsBerserk)
			{
			   currentActiveHeroList[0].Attack();
			   break;
			}
			attemptBufferPassedForAttack += Time.deltaTime;

			yield return 1;
		}
	}
	
	public void OverrideAttack(ObjectActorInteractive actorToUse)
	{
	}

	
	/// <summary>
	/// Walks the followers from position start, and each pass ends by starting a new pass. A ranged
	/// slot attacks unless berserk is on and then waits one party-attack cycle. A melee slot is
	/// skipped at once, so the next pass starts in the same frame. After the last hero it waits an
	/// extra cycle and goes back to position 1.
	/// </summary>
	private IEnumerator PartyAttackCoroutine(int start)
	{
			if(NumberWhere(start) == -1 || PhaseController.Instance.CurrentGamePhase == GamePhase.TELEPORT)
			{
				// NumberWhere returns -1 once start reaches the party size, and this branch then
				// only waits. The index is not reset to 1 here.
				yield return new WaitForSeconds(ModelManager.Instance.PartyStorage.Cycle(PartyStorage.PartyBonusType.PartyAttack));
			}
			else
			{
				if(heroInfoList[NumberWhere(start)].IsMeleeAttack == false)
				{
					if(heroEffect.IsBerserk == false)
					{
						currentActiveHeroList[start].Attack();
						start++;
					}
					yield return new WaitForSeconds(ModelManager.Instance.PartyStorage.Cycle(PartyStorage.PartyBonusType.PartyAttack));
				}else{
					start++;
				}
					
				if(start >= currentActiveHeroList.Count) {
					yield return new WaitForSeconds(ModelManager.Instance.PartyStorage.Cycle(PartyStorage.PartyBonusType.PartyAttack));
					start = 1;	
				}
			}
        StartCoroutine(PartyAttackCoroutine(start));
	}

	public void JumpInput()
	{
		if (currentActiveHeroList.Count <= 0) {  return; }

		if (currentActiveHeroList[0] != null) { TryJump (0); }
	}
	
	private void TryJump(int target)
	{
		if(tryJumpCoroutine != null) { StopCoroutine(tryJumpCoroutine); }
		tryJumpCoroutine = StartCoroutine(TryJumpCoroutine(target));
	}
	
	/// <summary>
	/// Same buffering as the attack: retries each frame for up to attemptBufferTimeForJump seconds,
	/// ending early when the party becomes smaller than target + 1.
	/// </summary>
	private IEnumerator TryJumpCoroutine(int target){
		attemptBufferPassedForJump = 0;
		while(attemptBufferPassedForJump < attemptBufferTimeForJump)
		{
			if(currentActiveHeroList.Count <= target){
				break;
			}
			if(currentActiveHeroList[target] != null &&
			   currentActiveHeroList[target].IsJumpAvail)
			{
				currentActiveHeroList[target].JumpOrDoubleJump();
				break;
			}
			attemptBufferPassedForJump += Time.deltaTime;
			yield return 1;
		}
	}
	/// <summary>
	/// Item jumps happen at once and are not buffered.
	/// </summary>
	public void JumpByItem()
	{
		if (currentActiveHeroList.Count <= 0) {  return; }
		

		if (currentActiveHeroList[0] != null) { TryJumpByItem (0); }
	}
	private void TryJumpByItem(int target)
	{
		if (currentActiveHeroList.Count > target) {
			if(currentActiveHeroList[target] != null){
				currentActiveHeroList[target].JumpByItem();
			}
		}
	}
	private IEnumerator TryJumpByItemCoroutine(int target){
		attemptBufferPassedForJump = 0;
		yield return 1;
	}
	
	
	/// <summary>
	/// The array is reallocated only when it is missing or shorter than ActiveHeroCount - 1, and
	/// its length is currentMaxHeroesCount - 1. Followers fill it from the back. Example: length 3
	/// with party A, B, C gives null, B, C.
	/// </summary>
	private void SetJumpingTargetList()
	{
		if(jumpingTargetList == null || jumpingTargetList.Length < ActiveHeroCount - 1)
		{
			jumpingTargetList = new ObjectActorInteractive[currentMaxHeroesCount - 1];
		}
		
		for(int i=0; i < jumpingTargetList.Length; i++)
		{
			jumpingTargetList[i]=null;
		}
		
		for(int i=0; i < jumpingTargetList.Length; i++)
		{
			if(currentActiveHeroList.Count <= i + 1) { break; }
			
			jumpingTargetList[jumpingTargetList.Length - i - 1] = currentActiveHeroList[currentActiveHeroList.Count - i - 1];
		}
	}
	
	public void SetJumpingTarget(float delay)
	{
		StartCoroutine("JumpingTargetCoroutine", delay);
	}
	
	/// <summary>
	/// Followers jump in array order, one after another, waiting delay before each jump. The entry
	/// is checked again after the wait because the hero may have been destroyed in between.
	/// </summary>
	private IEnumerator JumpingTargetCoroutine(float delay)
	{
		for(int i=0; i < jumpingTargetList.Length; i++)
		{
			if(jumpingTargetList[i] != null){
				yield return new WaitForSeconds(delay);
				if(jumpingTargetList[i] != null) {
					jumpingTargetList[i].JumpOrDoubleJump();
				}
			}
		}
	}
	
	public void SetJumpingByItemTarget(float delay)
	{
		StartCoroutine("JumpingByItemTargetCoroutine", delay);
	}
	
	private IEnumerator JumpingByItemTargetCoroutine(float delay)
	{
		for(int i=0; i < jumpingTargetList.Length; i++)
		{
			if(jumpingTargetList[i] != null){
				yield return new WaitForSeconds(delay);
				if(jumpingTargetList[i] != null) {
					jumpingTargetList[i].JumpByItem();
				}
			}
		}
	}
	
	/// <summary>
	/// The remaining uses are the lower of the slot allowance and the items left, each minus the
	/// uses this run. Example: 3 slots, 2 items, 1 used gives min(2, 1) = 1, so berserk starts.
	/// </summary>
	public void BerserkInput()
	{
		
		if(!Instance.HeroEffect.IsBerserk){
			int berserkSlotCount = ModelManager.Instance.GamePlayStorage.BerserkSlotCount - ScoreController.Instance.ScoreModel.BerserkUse;
			int berserkItemLeft = ModelManager.Instance.GamePlayStorage.BerserkItmeLeft - ScoreController.Instance.ScoreModel.BerserkUse;
			int berserkCount = System.Math.Min(berserkSlotCount, berserkItemLeft);
			if(berserkCount > 0){
				ScoreController.Instance.UseStartBerserk();
				Instance.HeroEffect.ProcessBerserk();
			}
		}
	}
	
	/// <summary>
	/// Needs the PLAY phase and enough money to cover the teleport cost plus the money already
	/// spent this run. A cost of int.MaxValue blocks teleport.
	/// </summary>
	public void TeleportInput()
	{
		if(PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY &&
			ModelManager.Instance.UserDataStorage.Money >=
			ScoreController.Instance.MoneyForTeleport + ScoreController.Instance.ScoreModel.MoneyUse &&
			ScoreController.Instance.MoneyForTeleport != int.MaxValue)
		{
			ScoreController.Instance.UseMoneyForTeleport();
			PhaseController.Instance.SetTeleport();
		}
	}
	
	/// <summary>
	/// true stops bone systems from changing clips, and false allows changes again.
	/// </summary>
	public void SetBoneAnimationPlayNewClipRestriction(bool to)
	{
		foreach(ObjectActorInteractive actor in currentActiveHeroList)
		{
			ObjectBoneSystem boneSystem = actor.GetComponentInChildren<ObjectBoneSystem> ();
			if(boneSystem != null){
				boneSystem.CanChangePlaying = !to;
			}
		}
	}


	
	/// <summary>
	/// Shield, magnet-start, attack-raise-start, cooltime-start, time-item and blitz-start events
	/// go only to the front hero. The events in the second chain go to every hero. Event types in
	/// neither chain are ignored.
	/// </summary>
	public void BroadcastEffect(EventTypeForAction eventType)
	{
		if(FirstHero != null)
		{
			if(eventType==EventTypeForAction.MAGNET_START)
			{
				FirstHero.OnMagnetStart();
			}else if(eventType==EventTypeForAction.ATTACK_RAISE_START)
			{
				FirstHero.OnAttackRaiseStart();
			}else if(eventType==EventTypeForAction.COOL_TIME_DECREASE_START)
			{
				FirstHero.OnCooltimeDecreaseStart();
			}else if(eventType==EventTypeForAction.SHIELD_START)
			{
				FirstHero.OnShieldStart();
			}else if(eventType==EventTypeForAction.EAT_TIME_ITEM)
			{
				FirstHero.BroadcastEvent(EventTypeForAction.EAT_TIME_ITEM, false);
			}else if(eventType==EventTypeForAction.SHIELD_END)
			{
				FirstHero.OnShieldEnd();
			}else if(eventType==EventTypeForAction.SHIELD_BREAK)
			{
				FirstHero.OnShieldBreak();
			}else if(eventType==EventTypeForAction.BLITZ_ACCELERATION_START)
			{
				FirstHero.OnBlitzAccelerationStart();
			}
		}
	foreach(ObjectActorInteractive actor in currentActiveHeroList)
		{
			if(eventType==EventTypeForAction.BERSERK_START)
			{
				actor.OnBerserkStart();
			}else if(eventType==EventTypeForAction.BERSERK_END)
			{
				actor.OnBerserkEnd();
			}else if(eventType==EventTypeForAction.MAGNET_END)
			{
				actor.OnMagnetEnd();
			}else if(eventType==EventTypeForAction.IDLE)
			{
				actor.BecomeIdle();
			}else if(eventType==EventTypeForAction.RESURRECT)
			{
				actor.OnResurrect();	
			}else if(eventType==EventTypeForAction.EAT_RESURRECT_ITEM)
			{
				actor.BroadcastEvent(EventTypeForAction.EAT_RESURRECT_ITEM, false);
			}else if(eventType==EventTypeForAction.ATTACK_RAISE_END)
			{
				actor.OnAttackRaiseEnd();
			}else if(eventType==EventTypeForAction.COOL_TIME_DECREASE_END)
			{
				actor.OnCooltimeDecreaseEnd();
			}else if(eventType==EventTypeForAction.LIGHTNING)
			{
				actor.OnLightning();
			}else if(eventType==EventTypeForAction.CHANGED_POSITION)
			{
				actor.OnChangedPosition();
			}else if(eventType==EventTypeForAction.EXPLOSION)
			{
				actor.OnExplosion();
			}else if(eventType==EventTypeForAction.BLITZ_ACCELERATION_END)
			{
				actor.OnBlitzAccelerationEnd();
			}
		}
	}
}
