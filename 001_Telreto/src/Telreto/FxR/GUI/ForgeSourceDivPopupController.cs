/*
 * Lets the player choose how many of a stacked item to use, from zero up to the held count, with a
 * slider, plus and minus buttons or typed input. Init reads the held and current counts from
 * metadata. Each handler updates selectedCount and redraws it, and confirm returns the count under
 * "selected_count".
 */
using UnityEngine;
using System.Collections;

namespace Telreto.FxR.GUI {
	public class ForgeSourceDivPopupController : PopupController {
		ForgeSourceDivPopupView forgeSourceDivPopupView;

		int inventoryCount;
		int selectedCount;

		public override void Init (EntityMetaData metaData) {
			base.Init (metaData);
			forgeSourceDivPopupView = view as ForgeSourceDivPopupView;
			if (metaData["inven_count"] != null)
				inventoryCount = (int)metaData["inven_count"];
			if (metaData["select_count"] != null)
				selectedCount = (int)metaData["select_count"];

			if (metaData["item_name"] != null)
				forgeSourceDivPopupView.SetName(metaData["item_name"] as string);

			if (metaData["item_skin_name"] != null)
				forgeSourceDivPopupView.SetSkin(metaData["item_skin_name"] as string);

			forgeSourceDivPopupView.SetSelectCount(inventoryCount, selectedCount);
		}

		void OnSliderChange(float sliderValue) {

			// The slider fraction scales the held count; for example, 7 held at 0.3 gives
			// Mathf.Round(2.1) = 2.
			selectedCount = (int)Mathf.Round(inventoryCount * sliderValue);
			forgeSourceDivPopupView.SetSelectCount(inventoryCount, selectedCount);
		}

		protected override void OnDestroy () {
			base.OnDestroy ();
		}

		void OnConfirmButton() {
			Hashtable popupValue = new Hashtable();
			popupValue["selected_count"] = selectedCount;

			OnOkayPressed(popupValue);
		}

		void OnClickPlusButton(GameObject sender) {
			if (selectedCount < inventoryCount)
				selectedCount++;
			
			forgeSourceDivPopupView.SetSelectCount(inventoryCount, selectedCount);
		}

		void OnClickMinusButton(GameObject sender) {
			if (selectedCount > 0)
				selectedCount--;
		
			forgeSourceDivPopupView.SetSelectCount(inventoryCount, selectedCount);
		}

		void OnUseInputChange(string value) {
			// The value argument is not used; the text is read from the input field. Text that
			// does not parse keeps the previous count, and the result is clamped to
			// 0..inventoryCount, so "15" with 10 held is rewritten as "10".
			string inputUsecnt  = forgeSourceDivPopupView.useCountValueInput.text;
			
			int parsedCount;
			if (int.TryParse(inputUsecnt, out parsedCount))
				selectedCount = parsedCount;

			if (selectedCount > inventoryCount)
				selectedCount = inventoryCount;
			if (selectedCount < 0)
				selectedCount = 0;
				
			forgeSourceDivPopupView.useCountValueInput.text = selectedCount.ToString();
			forgeSourceDivPopupView.SetSelectCount(inventoryCount, selectedCount);
		}
	}
}
