/*
 * Measures the frame rate and turns it into a priority threshold. Other code asks CheckAvail
 * whether optional work of a given priority may run. Instance finds the component lazily by the
 * GameObject name that Awake assigns. Update averages timeScale/deltaTime over one-second windows
 * into fps. CheckPriority either forces the strictest level when the low option is set, or starts
 * a coroutine that waits, lets any berserk state end, and then maps fps to a priority and a target
 * frame rate.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR;

public class PerformanceManager : MonoBehaviour {
    private static PerformanceManager instance;
    /// <summary>
    /// Looks the object up by name on first access and caches the result. Returns null while no
    /// object with that name exists.
    /// </summary>
    public static PerformanceManager Instance {
        get {
            if (instance == null) {
                GameObject go = GameObject.Find(lookupName);
                if (go == null) {
                    return null;
                }

                instance = go.GetComponent<PerformanceManager>();
                return instance;
            }
            return instance;
        }
    }

    [SerializeField] private int allowedPriority = 0; // -1 for ignore, 0xxx for everything (0==none)
    private bool isChecked = false;

    protected static string lookupName = "PerfomanceManager";

    private void Awake() {
        // Renaming the object lets the Instance lookup find it by lookupName.
        gameObject.name = lookupName;
        Application.targetFrameRate = 60;
    }

    void OnDestroy() {
        instance = null;
        StopAllCoroutines();
    }

    private float accum = 0f;
    private int frames = 0;
    private float timeleft;
    private float updateInterval = 1f;
    [SerializeField] private float fps = 100f;
    void Start() {
        timeleft = updateInterval;
    }

    void Update() {
        timeleft -= Time.deltaTime;
        // Adds each frame's instantaneous rate. At the interval's end the mean becomes fps: 60
        // frames at deltaTime 1/60 and timeScale 1 give 60.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - start new interval
        if (timeleft <= 0f) {
            fps = (accum / frames);

            timeleft = updateInterval;
            accum = 0f;
            frames = 0;
        }
    }

    public void CheckPriority() {
        if (ModelManager.Instance.SettingStorage.LowOption) {
            allowedPriority = 11;
            Debug.Log(name + " => Low Option enabled.");
            Debug.Log(name + " => Current Priority: " + allowedPriority);
        }
        else {
            StartCoroutine(CheckPriorityCoroutine());
        }
    }

    private IEnumerator CheckPriorityCoroutine() {
        yield return new WaitForSeconds(5f);

        if (HeroController.Instance != null) {
            if (HeroController.Instance.HeroEffect != null) {
                // Polls once per frame while berserk is active, which delays the fps reading until
                // it ends.
                while (HeroController.Instance.HeroEffect.IsBerserk) {
                    yield return 1;
                }
            }
        }
        else {
            // hero controller does not exist, stop all coroutines
            StopAllCoroutines();
        }

        // Waiting one more second lets at least one full one-second measuring window finish before
        // fps is read.
        yield return new WaitForSeconds(1f);

        // fallback fps detection
        if (fps < 45f) {
            // Thresholds: below 45 gives 11 with a 30 fps target, below 50 gives 6, below 55 gives
            // 1, otherwise 0. For example, fps 47 gives 6.
            allowedPriority = 11;
            Application.targetFrameRate = 30;
        }
        else if (fps < 50f) {
            allowedPriority = 6;
            Application.targetFrameRate = 60;
        }
        else if (fps < 55f) {
            allowedPriority = 1;
            Application.targetFrameRate = 60;
        }
        else {
            allowedPriority = 0;
        }


        Debug.Log(name + " => Current Priority: " + allowedPriority);
    }

    /// <summary>
    /// -1 always passes. Any other priority passes only if it is at least allowedPriority: with
    /// allowedPriority 6, priority 5 fails and 6 passes.
    /// </summary>
    public bool CheckAvail(int priority) {
        if (priority == -1) {
            return true;
        }
        if (priority >= allowedPriority) {
            return true;
        }
        return false;
    }
}
