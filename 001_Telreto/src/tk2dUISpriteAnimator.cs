/*
 * A sprite animator that advances in LateUpdate using tk2dUITime.deltaTime, so its animation keeps
 * running while Time.timeScale is near zero.
 */
using UnityEngine;

#pragma warning disable 649 // For some reason Unity has a private [HideInInspector] that I can't override

[AddComponentMenu("2D Toolkit/UI/Core/tk2dUISpriteAnimator")]
public class tk2dUISpriteAnimator : tk2dSpriteAnimator {

    public override void LateUpdate() {
        UpdateAnimation( tk2dUITime.deltaTime );
    }
}
