/*
 * Holds three panel prefabs and, on request, instantiates the one for a hero, a weapon or an item
 * under itself. The setters then pass the model to the controller component on that latest copy.
 * MakeGotchaInfoPanel must run before any setter, because every setter reads InfoPanel.
 */
using UnityEngine;
using System;

namespace Telreto.FxR.GUI
{
	public class GotchaPopupInfoController : ControllerBase
	{
		[SerializeField]
		private Transform ActorPanel;

		[SerializeField]
		private Transform WeaponPanel;

		[SerializeField]
		private Transform ItemPanel;

		/// <summary>
		/// The most recently created copy. Earlier copies stay as children, because each call adds
		/// a new panel.
		/// </summary>
		private Transform InfoPanel;

		public void MakeGotchaInfoPanel(GotchaType type)
		{
			Transform infoPanel = null;

			switch(type)
			{
			case GotchaType.ACTOR : 
				infoPanel = ActorPanel;
				break;
				
			case GotchaType.WEAPON : 
				infoPanel = WeaponPanel;
				break;
				
			case GotchaType.ITEM_BERSERK : 
			case GotchaType.ITEM_REVIVAL : 
				infoPanel = ItemPanel;
				break;
			}

			// A type outside the four listed cases leaves infoPanel null at this point.
			Transform newInfoPanel = Instantiate(infoPanel) as Transform;
			// Setting parent this way keeps the world transform, so the local scale is reset to 1
			// afterward.
			newInfoPanel.parent = transform;
			newInfoPanel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			InfoPanel = newInfoPanel.transform;

		}

		public void SetActor(ActorModel target)
		{
			GotchaActorPanelController gotchaActorPanel = InfoPanel.GetComponent<GotchaActorPanelController>();
			gotchaActorPanel.SetActor(target);
		}
		
		/// <summary>
		/// Retrain is passed through unchanged; every call from GotchaPopupController passes null.
		/// </summary>
		public void SetActorUpgrade(ActorModel target, Action Retrain)
		{
			GotchaActorPanelController gotchaActorPanel = InfoPanel.GetComponent<GotchaActorPanelController>();
			gotchaActorPanel.SetActorUpgrade(target, Retrain);
		}

		
		public void SetWeapon(WeaponModel target)
		{
			GotchaWeaponPanelController gotchaWeaponPanel = InfoPanel.GetComponent<GotchaWeaponPanelController>();
			gotchaWeaponPanel.SetWeapon(target);
		}
		
		public void SetWeaponUpgrade(WeaponModel target, Action Retrain)
		{
			GotchaWeaponPanelController gotchaWeaponPanel = InfoPanel.GetComponent<GotchaWeaponPanelController>();
			gotchaWeaponPanel.SetWeaponUpgrade(target, Retrain);
		}

		public void SetItem(GotchaType type)
		{
			GotchaItemPanelController gotchaItemPanel = InfoPanel.GetComponent<GotchaItemPanelController>();
			gotchaItemPanel.SetItem(type);
		}
	}
}
