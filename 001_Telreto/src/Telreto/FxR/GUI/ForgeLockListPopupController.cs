/*
 * Hosts the lock list popup: it opens on the Actor tab, keeps the view's tab highlight and the
 * list controller's tab in step, and on confirm saves the edited locks before closing.
 */
using UnityEngine;

namespace Telreto.FxR.GUI {
	public class ForgeLockListPopupController : PopupController {
		ForgeLockListPopupView lockView;
		ForgeLockListController listCtrl;

		public override void Init (EntityMetaData metaData) {
			base.Init (metaData);

			listCtrl = GetComponent<ForgeLockListController>();
			lockView = view as ForgeLockListPopupView;

			TabChange("Actor");
		}

		protected override void OnDestroy () {
			base.OnDestroy();
		}

		public void OnTabButtonPressed(GameObject sender) {
			StringTag stringTag = sender.GetComponent<StringTag> ();
			string tab = stringTag.StrTag;
			TabChange (tab);
		}

		void TabChange(string tab) {
			lockView.SetSelectedTab(tab);

			if (listCtrl != null)
				listCtrl.SetSelectedTab(tab);
		}

		void OnConfirmButton() {
			if (listCtrl != null) {
				// The popup closes only through the save callback; without a list controller it
				// closes at once.
				listCtrl.SaveCurrentLockInfo(OnOkayPressed);
			} else {
				OnOkayPressed();
			}
		}
	}
}
