/*
 * Applies a one-off change to a score controller stat chosen by adjustTYpe, using the serialized
 * amount where the stat needs one.
 */
using UnityEngine;

public class ActionAdjustStat : ActionBase {
    [SerializeField]
    private AdjustStatType adjustTYpe;
    [SerializeField]
    float amout;

    public float Amount {
        get {
            return amout;
        }
    }

    protected override void ProcessApplying() {
        switch(adjustTYpe) {
            case AdjustStatType.TIME:
                ScoreController.Instance.AddTime(amout);
                break;
            case AdjustStatType.GOLDS:
                // The cast truncates toward zero: 2.9 gives 2 gold and -1.5 gives -1.
                ScoreController.Instance.AddGold((int)amout);
                break;
            case AdjustStatType.NONE:
                break;
            case AdjustStatType.COMBO:
                ScoreController.Instance.AddCombo();
                break;
            case AdjustStatType.STOP_COMBO:
                ScoreController.Instance.StopCombo();
                break;
            case AdjustStatType.SCORE:
                ScoreController.Instance.AddScore((int)amout);
                break;
            case AdjustStatType.SCORE_HP:
                // Uses the owner's GivingScore instead of amout, so this case needs an owner
                // actor.
                ScoreController.Instance.AddScore((int)ownerActor.GivingScore);
                break;
        }
        base.ProcessApplying();
    }
}
