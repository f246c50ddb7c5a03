/*
 * Tracks one run's score, kills, combo, gold, distance and elapsed time in a ScoreModel object
 * that Init creates, and derives stage targets and teleport prices from JSON tables. Init runs
 * once and is guarded by isInited, so every public entry point calls it and only the first call
 * builds the model and loads the tables. Update advances distance and time each frame and switches
 * to teleport when a normal-mode stage target is met. The Add and Use methods update counters,
 * mirror them to story-mode quests and toasts, and most ignore calls outside the PLAY phase unless
 * the final berserk is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telreto.FxR;

public class ScoreController : MonoBehaviour {
	
	#region variables
	
	//statics
	protected static ScoreController instance;
	/// <summary>
	/// Awake renames the host object to this value, which is what lets GameObject.Find locate it.
	/// </summary>
	protected static string lookupName = "ScoreController";
	
	//hard coded
	private const float partyTimeItem = 12f;
	
	//param
	[SerializeField]
	private float comboTime = 5f;
	private string StopComboAfterCoroutineString = "StopComboAfterCoroutine";
	
	/// <summary>
	/// Length of a run in the same units as scoreModel.time; AddTime clamps time to it, and
	/// TimePassed divides by it.
	/// </summary>
	private float PlayTime = 60f;
	[SerializeField]
	private float hellModeMultipleValue = 1f;
	
	[SerializeField]
	private List<long> targetList = new List<long>();
	/// <summary>
	/// Teleport price per stage index, filled by LoadTeleportPriceData from the Price array.
	/// </summary>
	private List<int> teleportMoneyList = new List<int>();
	
	[SerializeField]
	private ScoreModel scoreModel;
	
	
	[SerializeField]
	private string levelingForNormalName = "Leveling_Normal.json";
	[SerializeField]
	private string levelingForHellName = "Leveling_Hell.json";
	[SerializeField]
	private string levelingForBlitzName = "Leveling_Blitz.json";
	
	
	[SerializeField]
	private int limitedDistance;
	
	//status
	private bool isInited;
	
	/// <summary>
	/// Written each frame by Update with the truncated distance.
	/// </summary>
	private int previousDistance;
	
	[SerializeField]
	private float stagePlayTime;
	
	
	#endregion
	
	#region getter
	/// <summary>
	/// Returns null when no object with lookupName exists, rather than creating one.
	/// </summary>
	public static ScoreController Instance {
		get {
			if (instance==null) {
				GameObject go = GameObject.Find(lookupName);
				if (go == null) return null;
				instance = go.GetComponent<ScoreController>();
				return instance;
			}
			return instance;
		}
	}
	
	public ScoreModel ScoreModel {
		get {
			this.Init();
			return this.scoreModel;
		}
	}
	
	public float StagePlayTime {
		get {
			return this.stagePlayTime;
		}
	}
	
	public void SetTimeLimit(float timelimit) {
		PlayTime = timelimit;
	}
	
	public float HellModeMultipleValue {
		get {
			return this.hellModeMultipleValue;
		}
	}
	
	public float TimePassed{
		get {
			this.Init();
			// Yields a 0 to 1 fraction because AddTime keeps time between 0 and PlayTime, e.g. 30
			// of 60 gives 0.5.
			return this.scoreModel.time/this.PlayTime;
		}
	}
	public bool IsTimeOver {
		get {
			this.Init();
			// AddTime clamps time to PlayTime, so equality is reached and counts as over.
			if (this.scoreModel.time < this.PlayTime) return false;
			return true;
		}
	}
	
	public bool IsDistanceOver {
		get {
			this.Init();
			// Strictly greater, so reaching exactly limitedDistance is not yet over.
			if (this.scoreModel.Distance> limitedDistance) {
				return true;
			} 
			return false;	
		}
	}	
	
	public float PartyTimeItem {
		get {
			return partyTimeItem;
		}
	}
	
	public bool IsStageCleared {
		get {
			this.Init();
			if (this.scoreModel.Target <= this.scoreModel.Score) return true;
			return false;
		}
	}
	
	public int MoneyForTeleport {
		get {
			this.Init();
			// int.MaxValue marks the teleport as unaffordable: there is no price for this stage,
			// or the target exceeds the stored MaxScore.
			if (instance.scoreModel.Stage >= teleportMoneyList.Count || this.scoreModel.Target > ModelManager.Instance.UserDataStorage.MaxScore) return int.MaxValue;
			
			// check that the hero has a sales skill
			if(HeroController.Instance.HeroEffect.IsStageSales) {
				float percent=0;
				// percent increase 10 percent by stage
				if (instance.scoreModel.Stage<5) {
					// Stages 0 to 4 give 10 to 50 percent, e.g. stage 2 gives 0.3, so a price of
					// 1000 becomes 700.
					int temporaryStage = instance.scoreModel.Stage+1;
					percent= (float)(temporaryStage) * 0.1f;

				}
				// Increases by 5 percent after 6th stage.
				// The minimum leaving amount is a quarter of the original amount.
				else {
					percent = 0.5f;
					// From stage 5 on, each stage adds 5 percent on top of 50, e.g. stage 5 gives
					// 0.55 and stage 9 reaches 0.75.
					int perStage = instance.scoreModel.Stage-4;
					percent += (float)(perStage) * 0.05f;
				}
				
				if(percent>0.75f)
					percent = 0.75f;
					
				// Rounds to the nearest int after applying the discount to the stage's listed
				// price.
				int realPrice = Mathf.RoundToInt((teleportMoneyList[instance.scoreModel.Stage])*(1.0f-percent));
					
				return realPrice;
			}
			// normal
			else {
				return teleportMoneyList[instance.scoreModel.Stage];
			}
		}
	}
	
	#endregion
	
	#region initialization
	
	private void Awake() {
		this.gameObject.name = lookupName;
		this.Init();
	}
	
	private void OnDestroy() {
		instance=null;
	}
	
	/// <summary>
	/// MakeTarget reads Instance.ScoreModel, which calls Init again, and that inner call returns at
	/// once because isInited is already set.
	/// </summary>
	private void Init() {
		if(this.isInited)
			return;
		
		this.isInited = true;
		
		// Builds a fresh model on a new GameObject, replacing any reference assigned in the
		// inspector.
		this.scoreModel = new GameObject("ScoreModel").AddComponent<ScoreModel>();
		this.scoreModel.MaxCombo = 0;
		this.scoreModel.Combo = 0;
		this.scoreModel.Distance = 0;
		this.scoreModel.DropItemCount = 0;
		this.scoreModel.Golds = 0;
		this.scoreModel.Score = 0;
		this.scoreModel.Kills = 0;
		this.scoreModel.DamageGiven = 0;
		this.scoreModel.RevivalUse = 0;
		this.scoreModel.BerserkUse = 0;
		this.scoreModel.time = 0;
		this.scoreModel.previousStageDistance = this.scoreModel.Distance;
		this.scoreModel.previousStageGolds = this.scoreModel.Golds;
		
		// Must run before MakeTarget, which indexes targetList and needs at least one entry.
		this.LoadTargetData();
		
		this.scoreModel.Target = MakeTarget(this.scoreModel.Stage);
			
		this.LoadTeleportPriceData();
	}
	
	private void LoadTargetData() {
		
		string storage = this.levelingForNormalName;
		// Hell and story modes both read the hell table, blitz reads its own, and any other mode
		// keeps the normal table.
		if (ModelManager.Instance.SettingStorage.hellModeActive) {
			
			storage = this.levelingForHellName;
		} else if (ModelManager.Instance.SettingStorage.StoryModeActive) {
			storage = this.levelingForHellName;
		} else if (ModelManager.Instance.SettingStorage.BlitzModeActive) {
			storage = this.levelingForBlitzName;
		}
		
		string json = ResourceManager.Instance.LoadDataTextResource(storage, ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
		Hashtable table = MiniJSON.jsonDecode(json) as Hashtable;
		
		foreach(DictionaryEntry pair in table) {
			string key = pair.Key as string;
			
			if(key.Equals("Target")) {
				
				ArrayList array1 = pair.Value as ArrayList;
				List<long> list1 = new List<long>();
				
				foreach(object item in array1) {
					
					// MiniJSON decodes numbers as double, so each one is unboxed as double before
					// narrowing to long.
					list1.Add((long)(double)item);
				}
				
				// Only the Target key is used, and the whole list is replaced rather than appended
				// to.
				targetList = list1;
			}
		}
	}
	
	private void LoadTeleportPriceData() {
		
		string json = ResourceManager.Instance.LoadDataTextResource("Teleport.json", false);
		Hashtable table = MiniJSON.jsonDecode(json) as Hashtable;
		
		ArrayList array = table["Price"] as ArrayList;
		foreach(var item in array) {
			// Appends, so the list keeps growing if this runs more than once.
			teleportMoneyList.Add((int)(double)item);
		}
	}
	
	/// <summary>
	/// Indexes by the model's current Stage. Past the end of the table, the last entry is
	/// multiplied by 2^(n)-1 with n = Stage+2-Count, e.g. with 3 entries ending in 1000, stage 3
	/// gives 3000 and stage 4 gives 7000.
	/// </summary>
	private long MakeTarget(int stage) {
		long result = 0;
		
		float multipleValue = 2;
		if(Instance.ScoreModel.Stage < this.targetList.Count) {
			result = this.targetList[Instance.ScoreModel.Stage];
		}
		else {
			long baseValue = this.targetList[this.targetList.Count-1];
			// Because multipleValue is 2, the divisor is 1, and the cast to int truncates the
			// float power before the multiply.
			result = baseValue*(int)((Mathf.Pow(multipleValue, Instance.ScoreModel.Stage+2-this.targetList.Count)-1)/(multipleValue-1));
		}
		
		return result;
	}
	
	#endregion
	#region process
	
	/// <summary>
	/// Records distance and gold at the stage boundary before building the new target, so per-stage
	/// amounts can be taken as differences.
	/// </summary>
	public void IncrementStage() {
		this.Init();
		
		scoreModel.Stage ++;
		scoreModel.previousStageDistance = this.scoreModel.Distance;
		scoreModel.previousStageGolds = this.scoreModel.Golds;
		scoreModel.Target = MakeTarget(this.scoreModel.Stage);
		
		// tile group selector should decide next stage tileset
		TileController.Instance.TileGroupSelector.ProcessWhenStageUp();
		
	}
	
	private void Update() {
		this.Init();
		
		// Time and distance run in every special mode, and in normal mode only until the target is
		// met; after that, SetTeleport is requested on each frame.
		if(ModelManager.Instance.SettingStorage.hellModeActive || ModelManager.Instance.SettingStorage.BlitzModeActive || !this.IsStageCleared || ModelManager.Instance.SettingStorage.StoryModeActive) {
			// Distance grows by half the tile speed per second, e.g. a speed of 20 adds 10 per
			// second.
			this.AddDistance(TileController.Instance.TileResultSpeed*Time.deltaTime / 2.0f);
			this.AddTime(Time.deltaTime);
			if(PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY)
				stagePlayTime += Time.deltaTime;
		}
		else {
			PhaseController.Instance.SetTeleport();
		}
		
		if(ModelManager.Instance.SettingStorage.StoryModeActive) {
			StoryModeController.Instance.SetClearValue(QuestObjectiveType.Distance, (int)this.scoreModel.Distance);
			StoryModeController.Instance.SetPenaltyValue(QuestObjectiveType.Distance, (int)this.scoreModel.Distance);
		}
		
		ToastVisualizationController.Instance.UpdateQuestInfo(QuestObjectiveType.Distance, false, (int)scoreModel.Distance, 1);
		
		previousDistance = (int)scoreModel.Distance;
	}
	
	/// <summary>
	/// Folds the stage timer into the total and zeroes it, so repeated calls never count the same
	/// seconds twice.
	/// </summary>
	public void ReportForStage() {
		this.scoreModel.totalPlayTime += stagePlayTime;
		stagePlayTime = 0;
	}
	
	/// <summary>
	/// Does the same as ReportForStage.
	/// </summary>
	public void ReportForInGame() {
		this.scoreModel.totalPlayTime += stagePlayTime;
		stagePlayTime = 0;
	}
	
	public void AddCombo() {
		this.Init();
		
		if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY && PhaseController.Instance.IsInFinalBerserk == false) return;
		
		this.scoreModel.Combo ++;
		// Keeps MaxCombo as the highest streak seen; story quests and toasts are fed MaxCombo, not
		// the current streak.
		this.scoreModel.MaxCombo = Mathf.Max(this.scoreModel.Combo, this.scoreModel.MaxCombo);
		
		if(ModelManager.Instance.SettingStorage.StoryModeActive) {
			StoryModeController.Instance.SetClearValue(QuestObjectiveType.Combo, this.scoreModel.MaxCombo);
			StoryModeController.Instance.SetPenaltyValue(QuestObjectiveType.Combo, this.scoreModel.MaxCombo);
		}
		
		ToastVisualizationController.Instance.UpdateQuestInfo(QuestObjectiveType.Combo, false, scoreModel.MaxCombo, 1);
	}
	
	public void StopCombo() {
		this.scoreModel.Combo = 0;
		
		if(ModelManager.Instance.SettingStorage.BlitzModeActive) {
			BlitzModeController.Instance.UpdateBlitzComboCondition(0);
		}
		
		// Cancels by name only a routine started under that string; Combo is reset whether or not
		// one is running.
		StopCoroutine(this.StopComboAfterCoroutineString);
	}
	
	public void AddDropItem() {
		this.Init();
		this.scoreModel.DropItemCount ++;
		
		if(ModelManager.Instance.SettingStorage.StoryModeActive) {
			StoryModeController.Instance.SetClearValue(QuestObjectiveType.DropItem, this.scoreModel.DropItemCount);
			StoryModeController.Instance.SetPenaltyValue(QuestObjectiveType.DropItem, this.scoreModel.DropItemCount);
		}
	}
	
	public void AddGold(int amount) {
		this.Init();
		
		if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY &&
			PhaseController.Instance.CurrentGamePhase != GamePhase.TELEPORT && 
			PhaseController.Instance.IsInFinalBerserk == false) return;
		
		this.scoreModel.Golds += amount;
		
		if(ModelManager.Instance.SettingStorage.StoryModeActive) {
			StoryModeController.Instance.SetClearValue(QuestObjectiveType.Money, this.scoreModel.Golds);
			StoryModeController.Instance.SetPenaltyValue(QuestObjectiveType.Money, this.scoreModel.Golds);
		}
		
		ToastVisualizationController.Instance.UpdateQuestInfo(QuestObjectiveType.Money, false, scoreModel.Golds, amount);
	}
	
	public void AddDistance(float amount) {
		this.Init();
		
		if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY && PhaseController.Instance.IsInFinalBerserk == false) return;
		
		this.scoreModel.Distance += amount;
		
		// Negative amounts can reduce the distance, but never below zero.
		if(this.scoreModel.Distance < 0) this.scoreModel.Distance = 0;
	}
	
	public void AddTime(float deltaTime) {
		this.Init();
		
		// Unlike the other adders, the final berserk does not let time run outside PLAY, and
		// during it only negative deltas are ignored.
		if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) return;
		
		if(PhaseController.Instance.IsInFinalBerserk && deltaTime < 0) return;
		
		if (ModelManager.Instance.SettingStorage.hellModeActive) {
			// In hell mode, the first call at READY moves to GAUGE_UPDATE and still adds its
			// delta; later calls add nothing while GAUGE_UPDATE lasts.
			if (HellModeController.Instance.StartPhase == HellModeController.HellModeStartPhase.READY) {
				HellModeController.Instance.StartPhase = HellModeController.HellModeStartPhase.GAUGE_UPDATE;
				VisualizationController.Instance.SetGaugeUpdateProgress(2.0f);
			}
			else if (HellModeController.Instance.StartPhase == HellModeController.HellModeStartPhase.GAUGE_UPDATE)
				return;
		}
		
		this.scoreModel.time += deltaTime;
		
		if(this.scoreModel.time < 0) this.scoreModel.time = 0;
		if(this.scoreModel.time > PlayTime) this.scoreModel.time = PlayTime;
		
		if(ModelManager.Instance.SettingStorage.hellModeActive)
			VisualizationController.Instance.SetTimeProgress(this.TimePassed);
		
		if(ModelManager.Instance.SettingStorage.BlitzModeActive)
			VisualizationController.Instance.SetBlitzTimeProgress(this.TimePassed);
			
	}
	
	public void AddScore(int amount) {
		this.AddScore(amount, false);
	}
	
	/// <summary>
	/// Non-bonus scores count as a kill and extend the combo, while bonus scores only add points.
	/// </summary>
	public void AddScore(int amount, bool isBouns) {
		this.Init();
		
		if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY &&
			PhaseController.Instance.CurrentGamePhase != GamePhase.TELEPORT && 
			PhaseController.Instance.IsInFinalBerserk == false) return;
		
		if(!isBouns)
		{
			this.scoreModel.Kills ++;
			this.AddCombo();
			
			if(ModelManager.Instance.SettingStorage.BlitzModeActive) {
				BlitzModeController.Instance.UpdateBlitzCondition(scoreModel.Kills);
				BlitzModeController.Instance.UpdateBlitzComboCondition(scoreModel.Combo);
			}
		}
		
		this.scoreModel.Score += amount;
		
		// A total that has wrapped negative is pinned to int.MaxValue.
		if(this.scoreModel.Score < 0) this.scoreModel.Score = int.MaxValue;
		
		
		if(ModelManager.Instance.SettingStorage.StoryModeActive) {
			StoryModeController.Instance.SetClearValue(QuestObjectiveType.Score_kill, (int)this.scoreModel.Score);
			StoryModeController.Instance.SetPenaltyValue(QuestObjectiveType.Score_kill, (int)this.scoreModel.Score);
			StoryModeController.Instance.SetClearValue(QuestObjectiveType.Kills, this.scoreModel.Kills);
			StoryModeController.Instance.SetPenaltyValue(QuestObjectiveType.Kills, this.scoreModel.Kills);	
		}
		
		
		ToastVisualizationController.Instance.UpdateQuestInfo(QuestObjectiveType.Score_kill, false, (int)scoreModel.Score, amount);
		
		ToastVisualizationController.Instance.UpdateQuestInfo(QuestObjectiveType.Score, false, (int)scoreModel.Score, amount);
		ToastVisualizationController.Instance.UpdateQuestInfo(QuestObjectiveType.Kills, false, scoreModel.Kills, 1);
	}
	
	public void AddGivenDamage(int amount) {
		this.Init();
		
		if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY && PhaseController.Instance.IsInFinalBerserk == false) return;
		
		this.scoreModel.DamageGiven += amount;
	}
	
	public void UseStartBerserk() {
		this.Init();
		
		this.scoreModel.BerserkUse ++;
	}
	
	public void UseResurrection() {
		this.Init();
		
		this.scoreModel.RevivalUse ++;
	}
	
	public void UseMoneyForTeleport() {
		this.Init();
		
		// Adds the current, possibly discounted, price for this stage; if no price applies, that
		// price is int.MaxValue.
		this.scoreModel.MoneyUse += this.MoneyForTeleport;
	}
	
	#endregion
	
	/// <summary>
	/// Hands the live model object to the game-play storage and reparents it under that storage's
	/// transform.
	/// </summary>
	public void CopyScoreToModelManager() {
		ModelManager.Instance.GamePlayStorage.ScoreModel = scoreModel;
		ModelManager.Instance.GamePlayStorage.ScoreModel.transform.parent = ModelManager.Instance.GamePlayStorage.transform;
	}
}
