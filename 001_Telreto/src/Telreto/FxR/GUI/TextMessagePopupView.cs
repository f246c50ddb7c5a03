/*
 * A popup that shows a single line of text. SetLabel writes the text into the inherited
 * messageLabel, not the serialized textLabel.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    /// <summary>
    /// TextMessage타입의 팝업입니다.
    /// </summary>
    public class TextMessagePopupView : PopupView
    {
        // ------------------------------------------------------------------------------
        #region variables
        // ------------------------------------------------------------------------------

        [SerializeField]
        UILabel2 textLabel;



        // ------------------------------------------------------------------------------
        #endregion
        // ------------------------------------------------------------------------------
        #region methods
        // ------------------------------------------------------------------------------
        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// The serialized textLabel is not touched here. Only the message label from PopupView
        /// changes.
        /// </summary>
        public void SetLabel(string text)
        {
            messageLabel.text = text;
        }


        // ------------------------------------------------------------------------------
        #endregion
    }
}
