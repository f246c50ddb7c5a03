/*
 * Result popup that shows one opened treasure box. Init sets the confirm-button text and prepares
 * the box with atlases and colors, so it must run before SetTreasure.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class PresentGotchaResultView : PopupView
    {
        [SerializeField] PresentGotchaView.TreasureBox treasureBox;
        [SerializeField] UIAtlas commonAtlas;
        [SerializeField] UIAtlas mainAtlas;
        [SerializeField] UILabel2 buttonLabel;
        [SerializeField] PresentGotchaView.ColorSet colorSet;

        public override void Init()
        {
            base.Init();
            buttonLabel.text = TextManager.Instance["PresentPoint.StableLabels.ConfirmButton"];
            treasureBox.Init(commonAtlas, mainAtlas, colorSet);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void SetTreasure(AwardTypeEnum type)
        {
            // Opened as selected with amount 0, so the label reads as the award text, a space,
            // then 0 followed by the type suffix.
            treasureBox.OpenTreasure(type, 0, true);
        }
    }
}
