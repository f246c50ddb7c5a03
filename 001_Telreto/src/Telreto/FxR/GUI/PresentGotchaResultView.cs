using UnityEngine;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// Shows one box that has already been opened for a won award.
    /// </summary>
    public class PresentGotchaResultView : PopupView
    {
        [SerializeField] PresentGotchaView.TreasureBox treasureBox;
        [SerializeField] UIAtlas commonAtlas;
        [SerializeField] UIAtlas mainAtlas;
        [SerializeField] UILabel2 buttonLabel;

        public override void Init()
        {
            base.Init();
            buttonLabel.text = TextManager.Instance["PresentPoint.StableLabels.ConfirmButton"];
            // Uses the two-atlas Init without a ColorSet, so every colour stays default(Color).
            treasureBox.Init(commonAtlas, mainAtlas);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetTreasure(AwardTypeEnum type)
        {
            // Amount is fixed at 0 and the box is shown as selected.
            treasureBox.OpenTreasure(type, 0, true);
        }
    }
}
