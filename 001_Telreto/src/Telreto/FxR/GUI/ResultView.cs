/*
 * Shows the grade change on the result screen: SetMessage maps -1, 0 and +1 to the
 * GameResult.Degrade, Engrade and Upgrade texts from TextManager.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class ResultView : ViewBase
    {
        [SerializeField]
        private UILabel2 gradeMessage;

        public override void Init()
        {
            base.Init();
        }
        protected override void OnDestroy()
        {
        }

        public void SetMessage(int value)
        {
            // Any value other than -1, 0 or +1 matches no case and leaves the label's current text
            // in place.
            switch (value)
            {
                // Degrade
                case -1:
                    gradeMessage.text = TextManager.Instance["GameResult.Degrade"];
                    break;

                // Engrade
                case 0:
                    gradeMessage.text = TextManager.Instance["GameResult.Engrade"];
                    break;

                // Upgrade
                case +1:
                    gradeMessage.text = TextManager.Instance["GameResult.Upgrade"];
                    break;
            }
        }
    }
}
