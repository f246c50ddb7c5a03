/*
 * Applies the effect of one collected item, chosen by the serialized itemToAdd, to the hero, score
 * and HUD controllers, then kills the owning actor and runs the base sub-action and animation.
 * Ruby items add gold. Most power-ups run their hero effect first and then pick a HUD by game
 * phase, so outside PLAY the ignored HUD shows even though the effect call has already run. In
 * each of the nine power-up cases, a berserk hero gets 100 score and the ignored HUD instead of
 * the effect. Story objective and jump items go straight to their controllers.
 */
using UnityEngine;
using Telreto.FxR;

public class ActionAddItem : ActionBase {

    /// <summary>
    /// Item type this action grants; a value matched by no case grants nothing, but the owner still
    /// dies below.
    /// </summary>
    [SerializeField]
    ItemToAdd itemToAdd;

    /// <summary>
    /// Berserk state and game phase are read at the moment of application, so the same item can
    /// give a different result depending on when it is collected.
    /// </summary>
    protected override void ProcessApplying() {
        switch(itemToAdd) {
            case ItemToAdd.RUBY_1:
                // Gold doubles to 2 only when the berserk ruby bonus and berserk are both on;
                // either flag alone gives 1. Unlike the larger rubies, a single ruby shows no ruby
                // visualization.
                if(HeroController.Instance.HeroEffect.IsBerserkRubyBonus && HeroController.Instance.HeroEffect.IsBerserk) {
                    ScoreController.Instance.AddGold(2); // 광폭화
                } else {
                    ScoreController.Instance.AddGold(1);
                }
                break;
            case ItemToAdd.RUBY_5:
                // The gold added and the ruby count shown match, 5 here and 10 in the next case.
                ScoreController.Instance.AddGold(5);
                VisualizationController.Instance.ShowRubies(5);
                break;
            case ItemToAdd.RUBY_10:
                ScoreController.Instance.AddGold(10);
                VisualizationController.Instance.ShowRubies(10);
                break;
            case ItemToAdd.BERSERK:
                // Collecting berserk while it is already on does not restart it; it falls to the
                // 100-score branch like the other power-ups.
                if(!HeroController.Instance.HeroEffect.IsBerserk) {
                    HeroController.Instance.HeroEffect.ProcessBerserk();
                    // ProcessBerserk has already run, so outside PLAY the effect still starts and
                    // only the HUD differs.
                    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
                        VisualizationController.Instance.ShowIgnoredHUD();
                    } else {
                        VisualizationController.Instance.ShowBerserkerHUD();
                    }
                } else { // 광폭화 중 획득
                    // The same conversion appears in every power-up case: no effect, the ignored
                    // HUD and 100 score.
                    VisualizationController.Instance.ShowIgnoredHUD();
                    ScoreController.Instance.AddScore(100, true);
                }
                break;
            case ItemToAdd.MAGNET:
                if(!HeroController.Instance.HeroEffect.IsBerserk) {
                    HeroController.Instance.HeroEffect.ProcessMagnet();
                    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
                        VisualizationController.Instance.ShowIgnoredHUD();
                    } else {
                        VisualizationController.Instance.ShowMagnetHUD();
                    }
                } else { // 광폭화 중 획득
                    VisualizationController.Instance.ShowIgnoredHUD();
                    ScoreController.Instance.AddScore(100, true);
                }
                break;
            case ItemToAdd.RESURRECT:
                if(!HeroController.Instance.HeroEffect.IsBerserk) {
                    // && binds tighter than ||, so this reads (not PLAY and not TELEPORT) or all
                    // heroes alive; e.g. during TELEPORT with one hero down the resurrect HUD
                    // shows, while a full party in PLAY shows the ignored HUD.
                    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY && PhaseController.Instance.CurrentGamePhase != GamePhase.TELEPORT || HeroController.Instance.ActiveHeroCount == HeroController.Instance.CurrentMaxHeroesCount) {
                        // 달리기 중이 아니면 무시
                        // 용자가 다 살아있으면 무시
                        VisualizationController.Instance.ShowIgnoredHUD();
                    } else {
                        VisualizationController.Instance.ShowResurrectHUD();
                    }
                    // ProcessResurrection(false) runs whichever HUD was chosen, including outside
                    // PLAY and TELEPORT and with a full party.
                    HeroController.Instance.HeroEffect.ProcessResurrection(false);
                } else { // 광폭화 중 획득
                    VisualizationController.Instance.ShowIgnoredHUD();
                    ScoreController.Instance.AddScore(100, true);
                }
                break;
            case ItemToAdd.ATTACK_RAISE:
                if(!HeroController.Instance.HeroEffect.IsBerserk) {
                    HeroController.Instance.HeroEffect.ProcessAttackRaise();
                    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
                        VisualizationController.Instance.ShowIgnoredHUD();
                    } else {
                        VisualizationController.Instance.ShowAttackRaiseHUD();
                    }
                } else { // 광폭화 중 획득
                    VisualizationController.Instance.ShowIgnoredHUD();
                    ScoreController.Instance.AddScore(100, true);
                }
                break;
            case ItemToAdd.COOLTIME_DECREASE:
                if(!HeroController.Instance.HeroEffect.IsBerserk) {
                    HeroController.Instance.HeroEffect.ProcessCooltimeDecrease();
                    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
                        VisualizationController.Instance.ShowIgnoredHUD();
                    } else {
                        VisualizationController.Instance.ShowCooltimeDecreaseHUD();
                    }
                } else { // 광폭화 중 획득
                    VisualizationController.Instance.ShowIgnoredHUD();
                    ScoreController.Instance.AddScore(100, true);
                }
                break;
            case ItemToAdd.INVISIBLE:
                if(!HeroController.Instance.HeroEffect.IsBerserk) {
                    HeroController.Instance.HeroEffect.ProcessInvisible();
                    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
                        VisualizationController.Instance.ShowIgnoredHUD();
                    } else {
                        VisualizationController.Instance.ShowInvisibleHUD();
                    }
                } else { // 광폭화 중 획득
                    VisualizationController.Instance.ShowIgnoredHUD();
                    ScoreController.Instance.AddScore(100, true);
                }
                break;
            case ItemToAdd.TIME:
                if(!HeroController.Instance.HeroEffect.IsBerserk) {
                    HeroController.Instance.HeroEffect.ProcessTime();
                    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
                        VisualizationController.Instance.ShowIgnoredHUD();
                    } else {
                        VisualizationController.Instance.ShowTimeHUD();
                    }
                } else { // 광폭화 중 획득
                    VisualizationController.Instance.ShowIgnoredHUD();
                    ScoreController.Instance.AddScore(100, true);
                }
                break;
            case ItemToAdd.LIGHTNING:
                if(!HeroController.Instance.HeroEffect.IsBerserk) {
                    // Unlike the other power-ups, here the effect itself is skipped, not just its
                    // HUD: ProcessLightning runs only in PLAY and only if lightning is not already
                    // active.
                    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY || HeroController.Instance.HeroEffect.IsLightning) {
                        // 달리기 중이 아니거나 이미 번개면 무시
                        VisualizationController.Instance.ShowIgnoredHUD();
                    } else {
                        HeroController.Instance.HeroEffect.ProcessLightning();
                        VisualizationController.Instance.ShowLightningHUD();
                    }
                } else { // 광폭화 중 획득
                    VisualizationController.Instance.ShowIgnoredHUD();
                    ScoreController.Instance.AddScore(100, true);
                }
                break;
            case ItemToAdd.CHANGED_POSITION:
                if(!HeroController.Instance.HeroEffect.IsBerserk) {
                    HeroController.Instance.HeroEffect.ProcessChangedPosition();
                    if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY) {
                        VisualizationController.Instance.ShowIgnoredHUD();
                    } else {
                        VisualizationController.Instance.ShowChangedPositionHUD();
                    }
                } else { // 광폭화 중 획득
                    VisualizationController.Instance.ShowIgnoredHUD();
                    ScoreController.Instance.AddScore(100, true);
                }
                break;
            case ItemToAdd.STORY_OBJECTIVE:
                // Story objective items bypass the berserk and phase checks entirely.
                ScoreController.Instance.AddDropItem();
                VisualizationController.Instance.ShowDropItem();
                break;
            case ItemToAdd.JUMP:
                // Jump items also ignore berserk and phase.
                HeroController.Instance.JumpByItem();
                break;
        }

        // The owner is removed after any item type, including unmatched ones; without an owner
        // only the effect and base processing run.
        if(ownerActor != null) {
            ownerActor.Die(EventTypeForAction.DYING_ANYWAY);
        }

        // The sub-action and sub-animation run after the item effect and the owner's death.
        base.ProcessApplying();
    }
}
