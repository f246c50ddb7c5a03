/*
 * Runs the timed blitz mode. On Awake it loads speed levels and combo score tiers from a JSON text
 * resource. Callers then feed it a progress total through UpdateBlitzCondition and a combo count
 * through UpdateBlitzComboCondition. Meeting a level's condition raises the speed level, plays a
 * color flash and starts an acceleration coroutine, which pauses while the hero is berserk. When
 * time runs out, ProcessBlitzModeEnd runs a one-shot coroutine through STOP_TILE, WAIT_PASS_STAGE
 * and GAME_OVER, then hands game over to PhaseController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;
using UnityEngine;

public class BlitzModeController : MonoBehaviour {
    public enum BlitzModeStartPhase {
        READY,
        GAUGE_UPDATE,
        COMPLETE,
    }

    public enum BlitzModePhase {
        NONE = -1,
        STOP_TILE,
        WAIT_PASS_STAGE,
        GAME_OVER,
    }

    /// <summary>
    /// Starts at NONE. ProcessBlitzModeEnd uses this to start the end sequence only once, because
    /// the phase never returns to NONE.
    /// </summary>
    BlitzModePhase  phase = BlitzModePhase.NONE;
    [SerializeField] string  blitzModeJsonName = "BlitzMode.json";

    BlitzModeStartPhase  startPhase;

    public BlitzModeStartPhase  StartPhase {
        set  {
            startPhase = value;
        }
        get  {
            return startPhase;
        }
    }

    public BlitzModePhase  Phase {
        get  {
            return phase;
        }
    }

    #region Singletone implimentation

    protected static string  lookupName = "ModeController";
    static BlitzModeController  instance;

    /// <summary>
    /// Finds the GameObject named by lookupName and caches its BlitzModeController. Returns null
    /// while no such object exists; OnDestroy clears the cache.
    /// </summary>
    public static BlitzModeController  Instance  {
        get  {
            if (instance == null) {
                GameObject  obj = GameObject.Find(lookupName);
                if (obj == null)
                    return null;
                instance = obj.GetComponent<BlitzModeController>();
                return instance;
            }
            return instance;
        }
    }

    void Awake() {
        // Renaming the object here is what lets Instance find it with GameObject.Find.
        gameObject.name = lookupName;
        ApplySettings();
    }

    void OnDestroy() {
        // Stops the acceleration and end-sequence coroutines, so they don't keep calling other
        // controllers after this one is gone.
        StopAllCoroutines();
        instance = null;
    }

    #endregion

    #region BlitzMode

    [SerializeField] List<BlitzSpeedInfo>  blitzModeInfoList;
    [SerializeField] List<BlitzScoreMultiplier> blitzMultiplierList;

    /// <summary>
    /// True from StartAcceleration until the acceleration coroutine ends. While it is true, a
    /// second acceleration cannot start.
    /// </summary>
    bool  isBeingAcceleration;
    int  currentBlitzLevel;
    int  maxBlitzLevel;

    public bool  IsBeingAcceleration  {
        get  {
            return isBeingAcceleration;
        }
    }

    public int  CurrentBlitzLevel  {
        get  {
            return currentBlitzLevel;
        }
    }

    float  maxSpeed;

    public float  BlitzMaxSpeed  {
        get  {
            return maxSpeed;
        }
        private set  {
            maxSpeed = value;
        }
    }

    /// <summary>
    /// Goes negative when progress passes more than one threshold in a single call; the property
    /// clamps it to 0.
    /// </summary>
    int  requirementForNextStep;

    public int  RequirementForNextStep  {
        get  {
            return (requirementForNextStep > 0) ? requirementForNextStep : 0;
        }
    }

    float  currentScoreMultiplier;

    public float  CurrentScoreMultiplier  {
        get  {
            // Treats unset or sub-1 values as 1, so the score is never scaled down.
            if (currentScoreMultiplier < 1.0f)
                return 1.0f;
            return currentScoreMultiplier;
        }
    }

    /// <summary>
    /// Does nothing unless blitz mode is on in the setting storage. Otherwise the inspector lists
    /// are replaced by data from the JSON resource.
    /// </summary>
    void ApplySettings() {
        SettingStorage settings = ModelManager.Instance.SettingStorage;
        if (settings == null)
            return;
        if (!settings.BlitzModeActive)
            return;
        blitzModeInfoList = new List<BlitzSpeedInfo>();
        blitzMultiplierList = new List<BlitzScoreMultiplier>();
        string jsonText = ResourceManager.Instance.LoadDataTextResource(blitzModeJsonName, false);

        // 파싱
        var jsonDeserialized = MiniJSON.jsonDecode(jsonText) as Hashtable;

        if (jsonDeserialized != null) {
            // Used when the JSON has no BlitzTimeLimit. MiniJSON yields numbers as double, hence
            // the double-then-float cast.
            float timeLimitIn = 180.0f;
            if (jsonDeserialized.ContainsKey("BlitzTimeLimit"))
                timeLimitIn = (float)((double)(jsonDeserialized["BlitzTimeLimit"]));
            ScoreController.Instance.SetTimeLimit(timeLimitIn);
            if (jsonDeserialized.ContainsKey("Blitz")) {
                // Get SpeedInfos //
                foreach (object item in (jsonDeserialized["Blitz"] as ArrayList)) {
                    BlitzSpeedInfo info = new BlitzSpeedInfo(item as Hashtable);
                    blitzModeInfoList.Add(info);
                }
            }
            if (jsonDeserialized.ContainsKey("BlitzMultiplier")) {
                // Get ScoreMultiplier
                foreach (object item in (jsonDeserialized["BlitzMultiplier"] as ArrayList)) {
                    BlitzScoreMultiplier multipler = new BlitzScoreMultiplier(item as Hashtable);
                    blitzMultiplierList.Add(multipler);
                }
            }
        }

        // Sort List for MultiplierLevel
        blitzMultiplierList.Sort ((BlitzScoreMultiplier lh, BlitzScoreMultiplier rh) => {
            return rh.Condition.CompareTo(lh.Condition);
        });

        // Update BlitzValues
        maxSpeed = 0;
        currentBlitzLevel = 0;
        maxBlitzLevel = blitzModeInfoList.Count;
        // Keeps the largest TargetSpeed. Because it starts from 0, the result is never below 0.
        foreach (BlitzSpeedInfo each in blitzModeInfoList) {
            BlitzMaxSpeed = (BlitzMaxSpeed < each.TargetSpeed) ? each.TargetSpeed : BlitzMaxSpeed;
        }
        // Update UI
        UpdateBlitzCondition(0);
        UpdateBlitzComboCondition(0);
    }

    /// <summary>
    /// conditionValue is a running total compared against each level's absolute Condition, and a
    /// call gains at most one level. Example: conditions 10 and 30, level 0, value 12. The
    /// requirement is 10-12=-2, so it becomes 30-12=18, the level goes to 1, speed, flash and
    /// acceleration follow, and the UI shows 18. Once every level is reached, the requirement is
    /// simply 0.
    /// </summary>
    public void UpdateBlitzCondition(int conditionValue) {
        int nextLevelValue = currentBlitzLevel + 1;
        if (nextLevelValue > 0 && nextLevelValue <= blitzModeInfoList.Count) {
            BlitzSpeedInfo target = blitzModeInfoList[nextLevelValue-1];
            requirementForNextStep = target.Condition - conditionValue;
            if (requirementForNextStep <= 0) {
                // With no further level the requirement is 0, and the UI call below reports that
                // the maximum level is reached.
                if (nextLevelValue + 1 <= blitzModeInfoList.Count) {
                    requirementForNextStep = blitzModeInfoList[nextLevelValue].Condition - conditionValue;
                } else {
                    requirementForNextStep = 0;
                }
                currentBlitzLevel = Mathf.Clamp (currentBlitzLevel + 1, 0, maxBlitzLevel);
                SpeedController.Instance.UpdateBlitzSpeedLevel(target);
                ShowBlitzLevelUpdateVisual(currentBlitzLevel, target);
                StartAcceleration (target.Duration);
            }
            VisualizationController.Instance.SetBlitzCondition(requirementForNextStep, (currentBlitzLevel == maxBlitzLevel));
        } else {
            requirementForNextStep = 0;
        }
    }

    /// <summary>
    /// A combo of 0 resets the multiplier to 1x. Any other combo picks the first tier, in
    /// descending condition order, whose Condition is at most the combo. Example: tiers 50, 20, 10
    /// and combo 25 give the 20 tier. If no tier matches, the multiplier keeps its old value.
    /// </summary>
    public void UpdateBlitzComboCondition(int combo) {

        // Initialize 0
        if (combo == 0) {
            VisualizationController.Instance.SetBlitzMultiplier (1.0f);
            currentScoreMultiplier = 1.0f;
            return ;
        }

        // Update
        foreach (BlitzScoreMultiplier each in blitzMultiplierList) {
            if (each.Condition <= combo) {
                // Visuals fire only on a change, so repeated calls at the same tier don't replay
                // the flash.
                if (currentScoreMultiplier != each.Multipler) {
                    currentScoreMultiplier = each.Multipler;
                    ShowScoreMultiplierUpdateVisual(each.Multipler, combo);
                }
                break;
            }
        }
    }

    /// <summary>
    /// A call made while an acceleration is running is ignored; its duration is neither added nor
    /// restarted.
    /// </summary>
    void StartAcceleration(float accelerateDuration) {
        if (isBeingAcceleration)
            return;
        isBeingAcceleration = true;
        HeroController.Instance.HeroEffect.ProcessBlitzAcceleration();
        StartCoroutine (blitzAccelerationCoroutine (accelerateDuration));
    }
    /// <summary>
    /// Counts only frames where the hero is not berserk, so berserk time lengthens the
    /// acceleration. It ends once the counted time exceeds the duration.
    /// </summary>
    IEnumerator blitzAccelerationCoroutine(float accelerateDuration) {
        float lastUpdated = 0.0f;
        while (true) {
            yield return null;
            if (!HeroController.Instance.HeroEffect.IsBerserk)
                lastUpdated += Time.deltaTime;
            if (accelerateDuration < lastUpdated) {
                isBeingAcceleration = false;
                HeroController.Instance.HeroEffect.StopBlitzAcceleration();
                break;
            }
        }
    }

    #region Visualization

    /// <summary>
    /// A color plus fade-in, stay and fade-out times, passed as-is to
    /// VisualizationController.ShowColor.
    /// </summary>
    [Serializable]
    public class InGameFadeParam {
        public Color ShowColor;
        public float InTime;
        public float StayingTime;
        public float OutTime;
    }

    [SerializeField] InGameFadeParam blitzLevelUpColor;
    [SerializeField] InGameFadeParam blitzScoreUpColor;

    void ShowBlitzLevelUpdateVisual(int blitzLevel, BlitzSpeedInfo blitzInfo) {
        VisualizationController.Instance.SetBlitzLevel(blitzLevel);
        VisualizationController.Instance.BlitzLevelInfoGUI(currentBlitzLevel, blitzInfo.Condition);
        VisualizationController.Instance.ShowColor (
            blitzLevelUpColor.ShowColor,
            blitzLevelUpColor.InTime,
            blitzLevelUpColor.StayingTime,
            blitzLevelUpColor.OutTime
        );
    }

    void ShowScoreMultiplierUpdateVisual(float multiplier, int combo) {
        VisualizationController.Instance.SetBlitzMultiplier(multiplier);
        VisualizationController.Instance.BlitzScoreInfoGUI(multiplier, combo);
        VisualizationController.Instance.ShowColor (
            blitzScoreUpColor.ShowColor,
            blitzScoreUpColor.InTime,
            blitzScoreUpColor.StayingTime,
            blitzScoreUpColor.OutTime
        );
    }
    #endregion

    #endregion

    #region BlitzModeEnd

    /// <summary>
    /// Only the first call starts the sequence, because phase leaves NONE here and is never reset.
    /// </summary>
    public void ProcessBlitzModeEnd () {
        if (phase == BlitzModePhase.NONE) {
            phase = BlitzModePhase.STOP_TILE;
            StartCoroutine (StartBlitzModeEnd ());
        }
    }
    /// <summary>
    /// Each pass runs the current phase's step, sets the next phase, then waits waitTime. That is 1
    /// s after STOP_TILE, 2 s after WAIT_PASS_STAGE and none after GAME_OVER.
    /// </summary>
    IEnumerator StartBlitzModeEnd() {
        float  waitTime = 0;
        bool isEnd = false;
        while (!isEnd) {
            switch (phase)  {
            case BlitzModePhase.STOP_TILE:
                HeroController.Instance.HeroEffect.ProcessLightning();
                PhaseController.Instance.CurrentGamePhase = GamePhase.TIMEOVER;
                phase = BlitzModePhase.WAIT_PASS_STAGE;
                SoundController.Instance.PlayEffect("System/System_20");
                VisualizationController.Instance.ShowWhite();
                waitTime = 1.0f;
                break;
            case BlitzModePhase.WAIT_PASS_STAGE:
                phase = BlitzModePhase.GAME_OVER;
                SpeedController.Instance.HasTimeEnd = true;
                float lastChecked = 0.0f;
                float maxWaitTime = 5.0f;
                // Each frame pushes grounded heroes with a horizontal velocity until the call
                // returns true. It gives up after 5 s of summed frame time.
                while (lastChecked < maxWaitTime) {
                    if (HeroController.Instance.AddSpeedHeroesOnGround(new Vector2(15.0f, 0.0f)))
                        break;
                    lastChecked += Time.deltaTime;
                    yield return null;
                }
                waitTime = 2.0f;
                break;
            case BlitzModePhase.GAME_OVER:
                PhaseController.Instance.SetGameOver();
                isEnd = true;
                waitTime = 0f;
                break;
            }
            yield return new WaitForSeconds(waitTime);
        }
    }

    #endregion
}
