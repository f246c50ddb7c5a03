/*
 * Typed accessors over the popup metadata dictionary for the hot-deal popup's packages, hidden-box
 * flag and hidden-box callback. ShowHiddenBox casts straight to bool and needs a stored bool,
 * while the other two read through as.
 */
using System;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class HotDealPopupEntityMetaData : PopupEntityMetaData
	{
        public List<HotDealPackage> Packages
        {
			get { return this["packages"] as List<HotDealPackage>; }
			set { this["packages"] = value; }
        }

        public bool ShowHiddenBox
        {
			get { return (bool)this["show_hidden_box"]; }
			set { this["show_hidden_box"] = value; }
        }

        public Action<bool> HiddenAction
        {
			get { return this["hidden_action"] as Action<bool>; }
			set { this["hidden_action"] = value; }
        }
	}
}
