/*
 * Typed accessors over the "skin_name" and "amount" entries that StoryRewardResultPopupController
 * reads.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class StoryRewardResultPopupEntityData : PopupEntityMetaData
    {
        public string SkinName
        {
            get { return this["skin_name"] as string; }
            set { this["skin_name"] = value; }
        }
        public int Amount
        {
            get { return (int)this["amount"]; }
            set { this["amount"] = value; }
        }
    }
}
