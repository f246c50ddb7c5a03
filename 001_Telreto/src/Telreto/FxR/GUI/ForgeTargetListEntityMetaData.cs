/*
 * Packs the inputs ForgeTargetListController reads in Init into the base indexer under string
 * keys. Reference-typed entries are read with as, so a missing or wrongly typed entry comes back
 * as null. IsSortable unboxes and needs a bool stored. ForgeType is a plain field outside the
 * indexer; left unset, it is LevelUp, the enum's first member.
 */
using System;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class ForgeTargetListEntityMetaData : PopupEntityMetaData
    {
        public System.Action<IngredientModel> ConfirmAction
        {
            get { return this["confirm_action"] as System.Action<IngredientModel>; }
            set { this["confirm_action"] = value; }
        }
        
        public List<IngredientModel> TargetActorItems
        {
            get { return this["target_actor_items"] as List<IngredientModel>; }
            set { this["target_actor_items"] = value; }
        }
        
        public List<IngredientModel> TargetWeaponItems
        {
            get { return this["target_weapon_items"] as List<IngredientModel>; }
            set { this["target_weapon_items"] = value; }
        }
        
        public IngredientModel SelectedTargetModel
        {
            get { return this["target_selected"] as IngredientModel; }
            set { this["target_selected"] = value; }
        }
        
        public ForgeTargetListController.ForgeType ForgeType;

        public bool IsSortable
        {
            get { return (bool) this["is_sortable"]; }
            set { this["is_sortable"] = value; }
        }
    }
}
