/*
 * Each application moves the owner one frame step toward a point one unit above the first hero,
 * with a step of gravityConstant over the computed distance, times deltaTime, taken only while
 * that distance is under maxRange.
 */
using UnityEngine;

/// <summary>
/// Attraction 만든 사람이 물리 공식으로 만들어놓긴 했는데, 돌아가는 코드가 아니라서 잠시 방치
/// </summary>

public class ActionApproachHero : ActionBase {
    Vector3 velocity = Vector3.zero;
    float gravityConstant = 20f;
    float minimumSpeed = 5f;
    float maxRange = 30f;

    protected override void Init() {        
        base.Init();
    }

    protected override void Reset() {
        base.Reset();
        velocity = Vector3.zero;
    }

    protected override void ProcessApplying() {
        // Needs both a first hero and an owner; otherwise only base processing runs.
        if(HeroController.Instance.FirstHero != null && ownerActor != null) {
            Vector3 heroPosition = new Vector3(0, 1f, 0) + HeroController.Instance.FirstHero.transform.position;

            Vector2 directionVector = (Vector2)(heroPosition - ownerActor.transform.position);
            directionVector = new Vector3(directionVector.x, directionVector.y, 0);
            directionVector = directionVector.normalized;
            float distance = directionVector.sqrMagnitude;
            if(distance < maxRange) {
                velocity = (Vector3)(gravityConstant / distance * directionVector);
                ownerActor.transform.position += velocity * Time.deltaTime;
            }
        }

        base.ProcessApplying();
    }
}
