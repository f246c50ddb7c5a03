/*
 * Fades a tile's two decoration sprites and its top sprite from the stage's current ambient colour
 * to its target over the stage's remaining time, while the wall colour setter animates alongside.
 * The fade runs as a coroutine. OnDisable snaps the colours to the target if the fade is cut
 * short, and SetMesh restarts the wall animation after a mesh swap.
 */
using UnityEngine;
using System.Collections;

public class TileVisual : MonoBehaviour
{
    public tk2dSprite deco1;
    public tk2dSprite deco2;
    public tk2dSprite top;
    [SerializeField]
    private MeshFilter meshToUse;
    [SerializeField]
    private VertextColorSetter wallSetter;

    /// <summary>
    /// Set while a fade is in progress, so OnDisable knows to finish it.
    /// </summary>
    bool onAmbientChanging;

    public void ApplyAmbient() {
        // Remaining transition time, Duration minus Passed.
        float durationToApply = StageController.Instance.Duration - StageController.Instance.Passed;
       
        // Stops any earlier fade so two coroutines never write the same colours.
        this.StopAllCoroutines();
        this.StartCoroutine(this.ApplyAmbientCoroutine(durationToApply));
        this.onAmbientChanging = true;
        this.wallSetter.AnimateColor(StageController.Instance.CurrentAmbientColor, StageController.Instance.TargetAmbientColor, durationToApply);
        
    }
    private IEnumerator ApplyAmbientCoroutine(float duration) {
        deco1.color = StageController.Instance.CurrentAmbientColor;
        deco2.color = StageController.Instance.CurrentAmbientColor;
        top.color = StageController.Instance.CurrentAmbientColor;

        float passed = 0f;
        // The lerp fraction passed / duration grows with frame time, and each yield waits one
        // frame. A zero duration would divide by zero, so that case snaps straight to the target.
        if (duration != 0f) {
            while (passed < duration) {
                
                deco1.color = Color.Lerp(StageController.Instance.CurrentAmbientColor, StageController.Instance.TargetAmbientColor, passed / duration);
                deco2.color = Color.Lerp(StageController.Instance.CurrentAmbientColor, StageController.Instance.TargetAmbientColor, passed / duration);
                top.color = Color.Lerp(StageController.Instance.CurrentAmbientColor, StageController.Instance.TargetAmbientColor, passed / duration);
                passed += Time.deltaTime;
                yield return passed;
            }
        } else {
            deco1.color = StageController.Instance.TargetAmbientColor;
            deco2.color = StageController.Instance.TargetAmbientColor;
            top.color = StageController.Instance.TargetAmbientColor;
        }

        onAmbientChanging = false;
    }

    void OnDisable() {
        // Snaps to the target so an interrupted fade doesn't leave a half-blended colour.
        if (onAmbientChanging) {
            deco1.color = StageController.Instance.TargetAmbientColor;
            deco2.color = StageController.Instance.TargetAmbientColor;
            top.color = StageController.Instance.TargetAmbientColor;
        }
        this.StopAllCoroutines();
        onAmbientChanging = false;
    }

    public void SetMesh(Mesh mesh) {
        meshToUse.mesh = mesh;
        // A new mesh only needs the wall animation restarted once the stage clock has moved; the
        // sprite colours are left as they are.
        if (StageController.Instance.Passed != 0f) {
            this.wallSetter.AnimateColor(StageController.Instance.CurrentAmbientColor, StageController.Instance.TargetAmbientColor, StageController.Instance.Duration - StageController.Instance.Passed);
        }
    }
}
