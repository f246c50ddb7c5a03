/*
 * Adds amount to one quest counter in the score model and reports the new running total to the
 * quest toast and, in story mode, to the story mode controller. When the phase check fails, only
 * the base sub-action and animation run.
 */
using UnityEngine;
using Telreto.FxR;

public class ActionAddQuestCount : ActionBase {
    [SerializeField]
    QuestObjectiveType questToAdd;
    /// <summary>
    /// Added on each application; a negative value lowers the counter.
    /// </summary>
    [SerializeField]
    int amount = 1;

    protected override void ProcessApplying() {
        // Stays 0 for unhandled quest types, and that 0 is still reported below.
        int total = 0;

        // With story mode off, the count rises in any phase; with it on, an event in any phase
        // other than PLAY, such as TELEPORT, is not counted.
        if(!ModelManager.Instance.SettingStorage.StoryModeActive || PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY) {

            // Each case both increments and reads back the counter; e.g. DestroyedBat at 4 with
            // amount 1 becomes 5, and 5 is reported.
            switch(questToAdd) {
                case QuestObjectiveType.Destroyed_Air:
                    ScoreController.Instance.ScoreModel.DestroyedAir += amount;
                    total = ScoreController.Instance.ScoreModel.DestroyedAir;
                    break;
                case QuestObjectiveType.Destroyed_Bat:
                    ScoreController.Instance.ScoreModel.DestroyedBat += amount;
                    total = ScoreController.Instance.ScoreModel.DestroyedBat;
                    break;
                case QuestObjectiveType.Destroyed_Barrier:
                    ScoreController.Instance.ScoreModel.DestroyedBarrier += amount;
                    total = ScoreController.Instance.ScoreModel.DestroyedBarrier;
                    break;
                case QuestObjectiveType.Destroyed_Box:
                    ScoreController.Instance.ScoreModel.DestroyedBox += amount;
                    total = ScoreController.Instance.ScoreModel.DestroyedBox;
                    break;
                case QuestObjectiveType.Destroyed_Champion:
                    ScoreController.Instance.ScoreModel.DestroyedChampion += amount;
                    total = ScoreController.Instance.ScoreModel.DestroyedChampion;
                    break;
                case QuestObjectiveType.Destroyed_Minion:
                    ScoreController.Instance.ScoreModel.DestroyedMinion += amount;
                    total = ScoreController.Instance.ScoreModel.DestroyedMinion;
                    break;
                case QuestObjectiveType.Destroyed_Multileg:
                    ScoreController.Instance.ScoreModel.DestroyedMultileg += amount;
                    total = ScoreController.Instance.ScoreModel.DestroyedMultileg;
                    break;
                case QuestObjectiveType.Destroyed_Slime:
                    ScoreController.Instance.ScoreModel.DestroyedSlime += amount;
                    total = ScoreController.Instance.ScoreModel.DestroyedSlime;
                    break;
                case QuestObjectiveType.Jumped:
                    ScoreController.Instance.ScoreModel.Jumped += amount;
                    total = ScoreController.Instance.ScoreModel.Jumped;
                    break;
                case QuestObjectiveType.Double_jumped:
                    ScoreController.Instance.ScoreModel.DoubleJumped += amount;
                    total = ScoreController.Instance.ScoreModel.DoubleJumped;
                    break;
                default:
                    // Only logs; no counter changes, but the toast update below still runs with a
                    // total of 0.
                    Debug.Log("Not handled object type(type:" + questToAdd.ToString() + ")");
                    break;
            }
            if(ModelManager.Instance.SettingStorage.StoryModeActive) {
                // The clear value and the penalty value receive the same running total.
                StoryModeController.Instance.SetClearValue(questToAdd, total);
                StoryModeController.Instance.SetPenaltyValue(questToAdd, total);
            }
            // Runs in story and non-story modes alike, with false and 1 passed as fixed arguments.
            ToastVisualizationController.Instance.UpdateQuestInfo(questToAdd, false, total, 1);
        }
        
        base.ProcessApplying();
    }
}
