/*
 * Writes an int or float into a UILabel2's text using string.Format's default, culture-dependent
 * formatting.
 */
using UnityEngine;

namespace Telreto.FxR
{
    internal static class UiUtil
    {
        public static void SetLabelInt(UILabel2 label, int integer)
        {
            label.text = string.Format("{0}", integer);
        }

        public static void SetLabelFloat(UILabel2 label, float floatVal)
        {
            label.text = string.Format("{0}", floatVal);
        }
    }
}
