/*
 * Holds hell mode's start and end phases and runs the end-of-time sequence. Instance finds the
 * object whose name Awake sets to lookupName and caches its HellModeController until OnDestroy
 * clears it. ProcessHellModeEnd starts a coroutine that steps through STOP_TILE, ENTER_ENEMY and
 * GAME_OVER. Each step sets the next phase before yielding, and the last step hands game over to
 * PhaseController.
 */
using System.Collections;
using Telreto.FxR;
using UnityEngine;

public class HellModeController : MonoBehaviour {
    public enum HellModeStartPhase {
        READY,
        GAUGE_UPDATE,
        COMPLETE,
    }

    public enum HellModePhase {
        NONE = -1,
        STOP_TILE,
        ENTER_ENEMY,
        GAME_OVER,
    }

    /// <summary>
    /// NONE means the end sequence has not begun; it is never set back.
    /// </summary>
    HellModePhase  phase = HellModePhase.NONE;

    HellModeStartPhase  startPhase;

    public HellModeStartPhase  StartPhase {
        set  {
            startPhase = value;
        }
        get  {
            return startPhase;
        }
    }

    public HellModePhase  Phase {
        get  {
            return phase;
        }
    }

    #region Singletone implimentation

    protected static string  lookupName = "ModeController";
    static HellModeController  instance;

    public static HellModeController  Instance  {
        get  {
            if (instance == null) {
                GameObject  obj = GameObject.Find(lookupName);
                if (obj == null)
                    return null;
                instance = obj.GetComponent<HellModeController>();
                return instance;
            }
            return instance;
        }
    }

    void Awake() {
        gameObject.name = lookupName;
    }

    void OnDestroy() {
        StopAllCoroutines();
        instance = null;
    }

    #endregion

    #region HellModeEnd

    public void ProcessHellModeEnd () {
        // Keeps repeated calls from restarting the sequence.
        if (phase == HellModePhase.NONE) {
            phase = HellModePhase.STOP_TILE;
            // The coroutine is started by name, so this string must match the coroutine method's
            // name exactly.
            StartCoroutine ("StartHellmodeEnd");
        }
    }
    IEnumerator StartHellmodeEnd() {
        float  waitTime = 0;
        bool isEnd = false;
        while (!isEnd) {
            switch (phase)  {
            case HellModePhase.STOP_TILE:
                // Switches the game to TIMEOVER, plays the sound and the white flash, then waits 1
                // s.
                PhaseController.Instance.CurrentGamePhase = GamePhase.TIMEOVER;
                phase = HellModePhase.ENTER_ENEMY;
                SoundController.Instance.PlayEffect("System/System_20");
                VisualizationController.Instance.ShowWhite();
                waitTime = 1.0f;
                break;
            case HellModePhase.ENTER_ENEMY:
                phase = HellModePhase.GAME_OVER;
                SpeedController.Instance.HasTimeEnd = true;
                // No timed wait follows, so game over comes on the next pass right after the
                // heroes are switched.
                HeroController.Instance.ChangedDieHeroes();
                waitTime = 0f;
                break;
            case HellModePhase.GAME_OVER:
                PhaseController.Instance.SetGameOver();
                isEnd = true;
                waitTime = 0f;
                break;
            }
            yield return new WaitForSeconds(waitTime);
        }
    }

    void ProcessSlow (float duration) {
        StartCoroutine (ProcessSlowCoroutine(duration));
    }

    IEnumerator ProcessSlowCoroutine (float duration) {
        float realTimePassed = 0;
        float previousRealTime = Time.realtimeSinceStartup;
        while (realTimePassed < duration) {               
            realTimePassed += Time.realtimeSinceStartup - previousRealTime;
            previousRealTime = Time.realtimeSinceStartup;
            Time.timeScale = Mathf.Lerp(1, 0, realTimePassed/duration);          
            yield return 1f;
        }
    }

    #endregion
}
