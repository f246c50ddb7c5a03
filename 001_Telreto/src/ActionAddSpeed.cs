/*
 * Changes the target physics velocity by a configured vector. The vector can be scaled down by
 * tile speed, enlarged at random per axis and mirrored for actors left of x = 0, and is then added
 * to or replaces the current speed.
 */
using UnityEngine;

public class ActionAddSpeed : ActionBase {
    [SerializeField]
    Vector2 velocityToAdd;
    [SerializeField]
    float yRandomize;
    [SerializeField]
    float xRandomize;
    [SerializeField]
    bool overrideSpeed;
    [SerializeField]
    bool shouldConsiderTilespeed;
    [SerializeField]
    bool invertSpeedWhenMinusX; // 대왕버섯에서 쓰려고 만든 기능, 다른거 건들지 마용

    protected override void ProcessApplying() {
        // Without target physics nothing happens, not even base processing.
        if(targetPhysics == null) {
            return;
        }
        targetPhysics.Init();

        // 타일 속도만큼 나눠준다
        Vector2 tempVelocityAdd = velocityToAdd;
        if (shouldConsiderTilespeed && TileController.Instance.TileResultSpeedIndependent > 0)
        {
            // Divides by sqrt(speed)/15: a speed of 225 leaves the vector unchanged, 900 halves it
            // and 100 multiplies it by 1.5.
            tempVelocityAdd /= Mathf.Sqrt(TileController.Instance.TileResultSpeedIndependent) / 15;
        }

        Vector2 randomizedVector = tempVelocityAdd;

        if(xRandomize != 0) {
            // The multiplier falls between 1 and 1 + xRandomize; with 0.5, an x of 10 becomes 10
            // to 15.
            randomizedVector.x = tempVelocityAdd.x * (1 + Random.Range(0, xRandomize));
        }

        if(yRandomize != 0) {
            randomizedVector.y = tempVelocityAdd.y * (1 + Random.Range(0, yRandomize));
        }

        AddSpeed(randomizedVector);
        base.ProcessApplying();
    }

    protected virtual void AddSpeed(Vector2 applyingSpeed) {
        if(invertSpeedWhenMinusX) {
            // Flips only x, and decides by this component's world position, not the target's.
            if(transform.position.x < 0) {
                applyingSpeed = new Vector2(-1 * applyingSpeed.x, applyingSpeed.y);
            }
        }
        if(overrideSpeed) {
            targetPhysics.XSpeed = applyingSpeed.x;
            targetPhysics.YSpeed = applyingSpeed.y;
        } else {
            targetPhysics.XSpeed += applyingSpeed.x;
            targetPhysics.YSpeed += applyingSpeed.y;
        }
    }

    /// <summary>
    /// Empty, so stopping leaves the velocity as it was set.
    /// </summary>
    protected override void ProcessStopping() {
    }
}
