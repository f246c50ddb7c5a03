/*
 * Holds the settings for a forge source list popup: the confirm callback and the selected and
 * disabled ingredient lists are plain fields, while four flags live in the base indexer under
 * string keys. Each flag getter unboxes with a (bool) cast, so the entry must hold a bool when
 * read, or the cast throws.
 */
using System;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class ForgeSourceListPopupEntityMetaData : PopupEntityMetaData
    {
        /// <summary>
        /// These three are ordinary fields and are not stored in the indexer, unlike the flag
        /// properties below.
        /// </summary>
        public System.Action<List<IngredientModel>> ConfirmAction;
        public List<IngredientModel> SelectedItems;
        public List<IngredientModel> DisabledItems;


        public bool IsActiveTrophyTab
        {
            get { return (bool)this["active_trophy_tab"]; }
            set { this["active_trophy_tab"] = value; }
        }

        public bool IsMultiSelect
        {
            get { return (bool)this["multi_select"]; }
            set { this["multi_select"] = value; }
        }
        
        public bool DisableSlotItems
        {
            get { return (bool)this["disable_slot_item"]; }
            set { this["disable_slot_item"] = value; }
        }

        public bool NeedMaxLevel
        {
            get { return (bool)this["need_max_level"]; }
            set { this["need_max_level"] = value; }
        }
    }
}
