/*
 * Metadata for the inventory popup: typed accessors over the metadata dictionary plus defaults set
 * at construction. The constructor fills in localized cancel text, the actor title and the
 * character icon. Setting InventoryType later switches the icon to match; the title stays.
 * TargetSlot and MercSelect cast straight to value types, so they need a stored value.
 */
namespace Telreto.FxR.GUI
{
	public class InventoryEntityMetaData : PopupEntityMetaData
    {
        public enum InventoryPopupType
        {
            Normal, For_sell
        }

        public InventoryEntityMetaData()
        {
            CancelButtonText = TextManager.Instance["Inventory.CancelButtonLabel"];
            Title = TextManager.Instance["Inventory.ActorTitle"];

            TitleIconPath = "inven_list_icon_character";
        }

        public string InventoryKey
        {
            get { return this["target_id"] as string; }
            set { this["target_id"] = value; }
        }

        public string InventoryType
        {
            get { return this["target_type"] as string; }
            set { this["target_type"] = value;
                // Only an exact match with ACTOR's name keeps the character icon; null or any
                // other string gives the weapon icon.
                if (value == InventoryItemType.ACTOR.ToString())
                {
                    TitleIconPath = "inven_list_icon_character";
                }
                else
                {
                    TitleIconPath = "inven_list_icon_weapon";
                }
            }
        }

        public string PopupType
        {
            set { this["inventory_popup_type"] = value; }
            get { return this["inventory_popup_type"] as string; }
        }

		public int TargetSlot
		{
			get { return (int)this["target_slot"]; }
			set { this["target_slot"] = value; }
		}

        public bool MercSelect
        {
            get { return (bool)this["merc_select"]; }
            set { this["merc_select"] = value; }
        }
	}
}
