/*
 * Switches an alert popup between visual layouts. Each layout is a child object in the serialized
 * types list. Only the object for the chosen index is left active. The enum overload maps SINGLE
 * and DOUBLE onto the two index constants.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class AlertPopupView : PopupView
    {
        // ------------------------------------------------------------------------------
        #region variables
        // ------------------------------------------------------------------------------

        public const int SingleButtonType = 0;
        /// <summary>
        /// These constants are list indices, so types must hold the single-button layout at 0 and
        /// the double-button layout at 1.
        /// </summary>
        public const int DoubleButtonType = 1;

        [SerializeField]
        List<GameObject> types;

        // ------------------------------------------------------------------------------
        #endregion
        // ------------------------------------------------------------------------------
        #region methods

        public override void ShowStyle(int type)
        {
            // An index past the end returns before anything changes, so the current layout stays
            // as it is.
            if (types.Count <= type)
            {
                return;
            }

            foreach (GameObject go in types)
            {
                go.SetActive(false);
            }

            types[type].SetActive(true);
        }

        /// <summary>
        /// Any enum value other than SINGLE or DOUBLE falls through and changes nothing.
        /// </summary>
        public override void ShowStyle(AlertPopupType type)
        {
            if (type == AlertPopupType.SINGLE)
            {
                ShowStyle(SingleButtonType);
            }
            else if (type == AlertPopupType.DOUBLE)
            {
                ShowStyle(DoubleButtonType);
            }
        }

        // ------------------------------------------------------------------------------
        #endregion
    }
}
