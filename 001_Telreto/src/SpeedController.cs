/*
 * Sets the hero's running speed each frame. Outside blitz mode, speed moves linearly from
 * initialSpeed to finalSpeed over the first finalSpeedPosition units of distance. In blitz mode,
 * it ramps to each blitz level's target speed. ResultSpeed layers time end, dash and berserk onto
 * that base. Dash and berserk are timed by coroutines that restart when triggered again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;

public class SpeedController : MonoBehaviour {
	
	#region variables
	
	protected static SpeedController instance;
	protected static string lookupName = "SpeedController";
	
	
	[SerializeField]
	private float initialSpeed=15f;
	
	[SerializeField]
	private float finalSpeed=25f;
	
	[SerializeField]
	private float finalSpeedPosition=250f;
	
	[SerializeField]
	private float speed;
	[SerializeField]
	private float maxSpeed;
	/// <summary>
	/// Set once to finalSpeed by Init; MaxSpeed, BaseSpeed and SpeedRatio all derive from it.
	/// </summary>
	private float speedForBasePhysics;
	
	private bool isDashMode;
	private bool isBerserkerMode;
	private bool shouldNeverStopBerserk = false;
	private bool hasTimeEnd;
	
	private float lastChanged = 0;
	private float blitzInitialSpeed;
	
	private BlitzSpeedInfo currentBlitzInfo = null;
	
	private bool isInited;
	
	private Coroutine berserkRoutine;
	private Coroutine dashRoutine;
	
	#endregion
	
	#region getter
	public static SpeedController Instance {
		get {
			if (instance==null) {
				GameObject go = GameObject.Find(lookupName);
				if (go == null) return null;
				instance = go.GetComponent<SpeedController>();
				return instance;
			}
			return instance;
		}
	}
	
	#endregion
	
	/// <summary>
	/// Time end wins over everything, and dash wins over berserk. With the defaults, dash gives 30
	/// at the start, and berserk gives speedForBasePhysics*2 in either branch, which is 50.
	/// </summary>
	public float ResultSpeed {
		get {
			
			if (hasTimeEnd) {
				return 0.0f;
			}
			
			else if(!isDashMode&&!isBerserkerMode) {
				return speed;
			}
			else if(isDashMode) {
				return speed*2;
			}
			else if(isBerserkerMode) {
				if (speed*2 < this.MaxSpeed)
					return this.MaxSpeed;
				else
					return speedForBasePhysics*2;
			}
			
			return speed;
		}
	}
	
	public float MaxSpeed {
		get {
			return speedForBasePhysics*2;
		}
	}
	
	public float ResultSpeedIndependant {
		get {
			return speed;
		}
	}
	
	public float BaseSpeed {
		get {
			return speedForBasePhysics;
		}
	}
	
	public float SpeedRatio {
		get {
			// Ratio of the base-physics speed to the current speed, e.g. 25/15, about 1.67, at the
			// start.
			return this.speedForBasePhysics/this.speed;
		}
	}
	
	public bool HasTimeEnd {
		get {
			return hasTimeEnd;
		}
		set {
			hasTimeEnd = value;
		}
	}
	
	#region initialization
	
	private void Awake() {
		this.gameObject.name = lookupName;
	}
	
	private void OnDestroy() {
		instance=null;
	}
	
	private void Start() {
		this.Init();
		
		this.SetSpeed();
	}
	
	#endregion
	
	private void Update() {
		
		if(ModelManager.Instance.SettingStorage.BlitzModeActive) {
			this.SetBlitzModeSpeed();
		}
		else
			this.SetSpeed();
	}
	
	public void Init() {
		if(isInited)
			return;
		
		isInited = true;
		
		//hard-coded
		speed = this.initialSpeed;
		speedForBasePhysics = this.finalSpeed;
	}
	
	public void ProcessInfiniteBerserk() {
		// The flag is never cleared here, so timers started later cannot end berserk; only
		// ProcessStopBerserkNow can.
		this.shouldNeverStopBerserk = true;
		this.isBerserkerMode = true;
	}
	
	public void ProcessBerserk(float time) {
		
		
		isBerserkerMode = true;
		if (berserkRoutine != null)
			StopCoroutine(berserkRoutine);
		// Restarting the timer means the latest call sets the end time, rather than the first.
		berserkRoutine = StartCoroutine(ProcessStopBerseker(time));
	}
	private IEnumerator ProcessStopBerseker(float time) {

		yield return new WaitForSeconds(time);
		
		if(!shouldNeverStopBerserk)
			isBerserkerMode = false;

	}
	public void ProcessStopBerserkNow() {
		isBerserkerMode = false;
		
		// Stops only the pending berserk timer; a dash timer keeps running.
		if (berserkRoutine != null) {
			StopCoroutine(berserkRoutine);
			berserkRoutine = null;
		}
	}
	
	public void ProcessDash(float time) {
		isDashMode = true;
		if (dashRoutine != null)
			StopCoroutine(dashRoutine);
		// A repeated dash replaces the pending stop, so the dash lasts time seconds from the
		// latest call.
		dashRoutine = StartCoroutine(ProcessStopDash(time));
	}
	private IEnumerator ProcessStopDash(float time) {
			
		yield return new WaitForSeconds(time);

		isDashMode = false;
	}
	
	private void SetSpeed() {
		this.Init();
		
		// Distance is clamped before dividing, e.g. with the defaults 125 gives 20, and anything
		// from 250 on stays at 25.
		speed = Mathf.Lerp(initialSpeed, finalSpeed, Mathf.Clamp(ScoreController.Instance.ScoreModel.Distance, 0, finalSpeedPosition)/finalSpeedPosition);
	}
	
	private void SetBlitzModeSpeed() {
		
		this.Init();
		
		// Speed is frozen while the hero is berserk.
		if(HeroController.Instance.HeroEffect.IsBerserk)
			return;
		
		if(BlitzModeController.Instance == null)
			return;
		
		if(BlitzModeController.Instance.CurrentBlitzLevel > 0 && currentBlitzInfo != null) {
			
			// After Duration elapses, speed holds at TargetSpeed until a new level arrives.
			if(lastChanged < currentBlitzInfo.Duration) {
				//set new speed
				lastChanged += Time.deltaTime;
				speed = Mathf.Lerp(blitzInitialSpeed, currentBlitzInfo.TargetSpeed, Mathf.Clamp(lastChanged, 0, currentBlitzInfo.Duration)/currentBlitzInfo.Duration);
			}
		}
		
		else {
			speed = Mathf.Lerp(initialSpeed, finalSpeed, Mathf.Clamp(ScoreController.Instance.ScoreModel.Distance, 0, finalSpeedPosition)/finalSpeedPosition);
		}
	}
	
	public void UpdateBlitzSpeedLevel(BlitzSpeedInfo info) {
		
		lastChanged = 0;
		
		// Captures the current speed as the ramp's start, so a level change does not jump.
		blitzInitialSpeed = speed;
		
		currentBlitzInfo = info;
		
	}

}
