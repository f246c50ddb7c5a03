/*
 * Shows a hero or weapon preview and plays the composing animation, then closes itself when the
 * animation ends. Init reads the raw "slot" or "weapon" metadata keys, with slot taking priority.
 * It sets the ribbon and model, hooks animationEnd and starts the animation coroutine. OnDestroy
 * clears the hook.
 */
using UnityEngine;


namespace Telreto.FxR.GUI
{
	public class GotchaPreviewPanelController : PopupController
	{
		private GotchaPreviewPanelView gotchaPreviewPanelView;

		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
			gotchaPreviewPanelView = view as GotchaPreviewPanelView;


			if (metaData != null) 
			{
				if (metaData ["slot"] != null) 
				{
					SlotModel slot = metaData["slot"] as SlotModel;

					// Actor Preview
					gotchaPreviewPanelView.SetRibbon(slot.ActorModel.Rank);
					gotchaPreviewPanelView.SetActor(slot);
				}
				else if (metaData["weapon"] != null)
				{
					WeaponModel weapon = metaData["weapon"] as WeaponModel;

					// Weapon Preview
					gotchaPreviewPanelView.SetRibbon(weapon.Rank);
					gotchaPreviewPanelView.SetWeapon(weapon);
				}
			}
			// The end callback closes the popup through the parent of this object.
			gotchaPreviewPanelView.animationEnd = ()=>
			{
				GUIController.Instance.CloseEntityPopup(transform.parent.gameObject);
			};

			// Runs even when metadata is null, in which case no model is shown.
			StartCoroutine (gotchaPreviewPanelView.StartComposingAnimation());
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			gotchaPreviewPanelView.animationEnd = null;
		}

	}
}
