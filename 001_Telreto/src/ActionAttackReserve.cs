/*
 * Schedules a hero attack on the target actor after a delay scaled by tile speed, and runs base
 * processing only once that delay ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Hero의 Attack 루틴을 가지고 온 코드
/// </summary>

public class ActionAttackReserve : ActionBase {

    protected override void ProcessApplying() {
        // The delay is the hero interval divided by tile speed, so 0.6 at speed 2 gives 0.3
        // seconds.
        StartCoroutine(AttackAfterCoroutine(HeroController.Instance.interval / TileController.Instance.TileResultSpeedIndependent));
    }

    IEnumerator AttackAfterCoroutine(float after) {
        yield return new WaitForSeconds(after);
        if(targetActor != null) {
            HeroController.Instance.OverrideAttack(targetActor);
        }
        base.ProcessApplying();
    }
}
