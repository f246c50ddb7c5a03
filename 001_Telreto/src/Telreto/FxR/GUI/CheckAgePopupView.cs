/*
 * Adds nothing to AlertPopupView, so its layouts switch through the inherited ShowStyle.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class CheckAgePopupView : AlertPopupView
    {
        // ------------------------------------------------------------------------------
        #region methods
        // ------------------------------------------------------------------------------


        // ------------------------------------------------------------------------------
        #endregion
    }
}
