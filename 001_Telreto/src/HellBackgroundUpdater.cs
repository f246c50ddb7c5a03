/*
 * Disables its own object unless hell or blitz mode is on. Otherwise it starts the plane color as
 * clear and, each frame, passes ScoreController's elapsed time to the plane as its lerp value.
 */
using Telreto.FxR;
using UnityEngine;

public class HellBackgroundUpdater : MonoBehaviour {
    [SerializeField] PlaneColorSetter planeColorSetter;

    void Awake() {
        if (!ModelManager.Instance.SettingStorage.hellModeActive 
            && !ModelManager.Instance.SettingStorage.BlitzModeActive)
            gameObject.SetActive(false);
    }

    void Start() {
        planeColorSetter.SetColor(Color.clear);
    }

    void Update() {
        planeColorSetter.SetlerpValue(ScoreController.Instance.TimePassed);
    }
}
