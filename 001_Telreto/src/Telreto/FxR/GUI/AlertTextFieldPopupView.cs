/*
 * Extends the alert popup with a secondary message label and a text input. Callers set the
 * sub-message and read back what the user typed.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class AlertTextFieldPopupView : AlertPopupView
    {
        // ------------------------------------------------------------------------------
        #region variable
        // ------------------------------------------------------------------------------
        public string TextFieldValue
        {
            // Reads the input's current text on each access rather than storing a copy. The value
            // is whatever is typed when the property is read.
            get
            {
                return textFieldInput.text;
            }
        }

        [SerializeField]
        UILabel2 subMessageLabel;
        [SerializeField]
        UIInput2 textFieldInput;


        // ------------------------------------------------------------------------------
        #endregion
        // ------------------------------------------------------------------------------
        #region methods
        // ------------------------------------------------------------------------------
        

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// A missing subMessageLabel makes this a no-op, so layouts without the label can still use
        /// this class.
        /// </summary>
        public void SetSubMessage(string value)
        {
            if (subMessageLabel != null)
            {
                subMessageLabel.text = value;
            }
        }

        // ------------------------------------------------------------------------------
        #endregion
    }
}
