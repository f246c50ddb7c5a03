/*
 * Extends the alert popup with a reward text label. SetRewardMessage writes to the label and does
 * nothing when none is assigned.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class AlertRewardPopupView : AlertPopupView
    {
        // ------------------------------------------------------------------------------
        #region variable
        // ------------------------------------------------------------------------------

        public void SetRewardMessage(string value)
        {
            // The label is optional in the scene. A missing reference skips the write instead of
            // throwing.
            if (rewardlabel != null)
            {
                rewardlabel.text = value;
            }
        }

        [SerializeField]
        UILabel2 rewardlabel;

        // ------------------------------------------------------------------------------
        #endregion
        // ------------------------------------------------------------------------------
        #region methods
        // ------------------------------------------------------------------------------
        


        // ------------------------------------------------------------------------------
        #endregion
    }
}
