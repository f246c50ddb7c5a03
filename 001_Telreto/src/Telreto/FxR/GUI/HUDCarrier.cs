/*
 * Spawns one HUD per prefab in hudsToAdd through the shared HUDController, bound to this object.
 * It records the live instances in hudList, and despawns and forgets them all again in
 * OnDespawned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class HUDCarrier : MonoBehaviour
	{
		[SerializeField] protected List<HUD> hudsToAdd = new List<HUD>();
		protected List<HUD> hudList = new List<HUD>();

		public List<HUD> HUDList
		{
			get
			{
				return hudList;
			}
		}

		public virtual void OnSpawned()
		{
			foreach (HUD hud in hudsToAdd) {
				HUD target = HUDController.Instance.AddHUD(gameObject, hud.gameObject);
				hudList.Add(target);
			}
		}

		public virtual void OnDespawned()
		{
			foreach (HUD hud in hudList) {
				HUDController.Instance.RemoveHUD(hud.gameObject);
			}
			// Clearing stops a later despawn from removing the same instances twice.
			hudList.Clear();
		}

	}
}
