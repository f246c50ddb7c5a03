using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// Shows the hero, weapon and shop item models that pages and popups place over the GUI. Each
	/// model sits in its own holder under this panel; a hidden one is kept and reused by the next
	/// Show of its kind. Hide lets a model stay one more frame so that a hide followed by a show
	/// does not flicker; the ForOnDestroy variants free it at once, for callers being destroyed.
	/// </summary>
	public class ActorWeaponPanel : MonoBehaviour
	{
		class Preview
		{
			public Transform Holder;
			public Component Target;
			public bool IsShown;
		}

		[SerializeField]
		private Transform heroPrefab;
		[SerializeField]
		private Transform weaponPrefab;
		[SerializeField]
		private Transform shopItemPrefab;

		private List<Preview> previews = new List<Preview>();
		private Dictionary<GameObject, List<Preview>> hiddenByPopup = new Dictionary<GameObject, List<Preview>>();

		#region Show

		public SlotToActor ShowHero(SlotModel slotModel, Vector3 position, float scale, int depth, bool isFlipped)
		{
			return ShowHero(slotModel, position, scale, depth, isFlipped, false);
		}

		/// <summary>
		/// Plays the weapon's idle clip and, for a rank with an aura, puts the aura around the hero.
		/// </summary>
		public SlotToActor ShowHero(SlotModel slotModel, Vector3 position, float scale, int depth, bool isFlipped, bool isGlobalPosition)
		{
			Preview preview = Take<SlotToActor>(heroPrefab);
			Place(preview, position, scale, depth, isFlipped, isGlobalPosition);

			SlotToActor actor = preview.Target as SlotToActor;
			actor.ApplyModelInfo(slotModel);

			ObjectBoneSystem boneSystem = actor.GetComponentInChildren<ObjectBoneSystem>();
			string idleAniName = actor.GetDictionaryString("Weapon/IdleAniName");
			if (boneSystem != null && idleAniName != null) {
				boneSystem.PlayClip(idleAniName);
			}

			GUIAura aura = actor.GetComponentInChildren<GUIAura>();
			if (aura != null && slotModel.ActorModel != null) {
				string rank = slotModel.ActorModel.Rank;
				if (!string.IsNullOrEmpty(ModelManager.Instance.RankDataStorage.GetAuraPath(rank))) {
					aura.ShowAura(preview.Holder, true, rank);
				}
			}
			return actor;
		}

		public GUIWeapon ShowWeapon(WeaponModel weaponModel, Vector3 position, float scale, int depth, bool isFlipped, bool isGlobalPosition)
		{
			Preview preview = Take<GUIWeapon>(weaponPrefab);
			Place(preview, position, scale, depth, isFlipped, isGlobalPosition);

			GUIWeapon weapon = preview.Target as GUIWeapon;
			weapon.ShowWeapon(weaponModel.GetSkinName());
			return weapon;
		}

		public GUIShopItem ShowShopItem(int amount, string resourceName, Vector3 position, int depth, float scale, bool isFlipped, bool isGlobalPosition)
		{
			Preview preview = Take<GUIShopItem>(shopItemPrefab);
			Place(preview, position, scale, depth, isFlipped, isGlobalPosition);

			GUIShopItem item = preview.Target as GUIShopItem;
			item.ShowItem(amount, resourceName);
			return item;
		}

		/// <summary>
		/// Reuses a freed model of the kind, or makes a new holder with the prefab inside.
		/// </summary>
		private Preview Take<T>(Transform prefab) where T : Component
		{
			Preview preview = previews.Find(n => !n.IsShown && !n.Holder.gameObject.activeSelf && n.Target is T);
			if (preview == null) {
				Transform holder = new GameObject(prefab.name).transform;
				holder.parent = transform;
				Transform model = Instantiate(prefab) as Transform;
				model.parent = holder;
				model.localPosition = Vector3.zero;

				preview = new Preview();
				preview.Holder = holder;
				preview.Target = model.GetComponentInChildren<T>();
				previews.Add(preview);
			}
			preview.IsShown = true;
			preview.Holder.gameObject.SetActive(true);
			return preview;
		}

		/// <summary>
		/// A global position is a world position; otherwise it is local to this panel. The depth
		/// becomes the local z, which orders the model among the GUI layers.
		/// </summary>
		private void Place(Preview preview, Vector3 position, float scale, int depth, bool isFlipped, bool isGlobalPosition)
		{
			if (isGlobalPosition) {
				preview.Holder.position = position;
				Vector3 localPosition = preview.Holder.localPosition;
				localPosition.z = depth;
				preview.Holder.localPosition = localPosition;
			} else {
				preview.Holder.localPosition = new Vector3(position.x, position.y, depth);
			}
			preview.Holder.localScale = new Vector3(isFlipped ? -scale : scale, scale, 1f);
		}

		#endregion

		#region Hide

		/// <summary>
		/// Hides every hero, as when the page changes or the game starts.
		/// </summary>
		public void HideHero()
		{
			foreach (Preview preview in previews.FindAll(n => n.IsShown && n.Target is SlotToActor)) {
				Hide(preview, false);
			}
		}

		public void HideHero(SlotModel slotModel)
		{
			Hide(FindShown(slotModel), false);
		}

		public void HideHero(SlotToActor actor)
		{
			Hide(FindShown(actor), false);
		}

		public void HideHeroForOnDestroy(SlotModel slotModel)
		{
			Hide(FindShown(slotModel), true);
		}

		public void HideHeroForOnDestroy(SlotToActor actor)
		{
			Hide(FindShown(actor), true);
		}

		public void HideWeapon(GUIWeapon weapon)
		{
			Hide(FindShown(weapon), false);
		}

		public void HideWeaponForOnDestroy(GUIWeapon weapon)
		{
			Hide(FindShown(weapon), true);
		}

		public void HideWeaponForOnDestroy()
		{
			foreach (Preview preview in previews.FindAll(n => n.IsShown && n.Target is GUIWeapon)) {
				Hide(preview, true);
			}
		}

		public void HideShopItem(GUIShopItem item)
		{
			Hide(FindShown(item), false);
		}

		public void HideShopItemForOnDestroy(GUIShopItem item)
		{
			Hide(FindShown(item), true);
		}

		public void HideShopItemForOnDestroy()
		{
			foreach (Preview preview in previews.FindAll(n => n.IsShown && n.Target is GUIShopItem)) {
				Hide(preview, true);
			}
		}

		/// <summary>
		/// Finds the shown model itself, or the latest hero shown with the slot model.
		/// </summary>
		private Preview FindShown(object target)
		{
			if (target == null) {
				return null;
			}
			return previews.FindLast(n => n.IsShown &&
				((object)n.Target == target || (n.Target is SlotToActor && (object)(n.Target as SlotToActor).SlotModelToUse == target)));
		}

		private void Hide(Preview preview, bool isAtOnce)
		{
			if (preview == null) {
				return;
			}
			preview.IsShown = false;
			foreach (List<Preview> hidden in hiddenByPopup.Values) {
				hidden.Remove(preview);
			}

			if (isAtOnce) {
				Free(preview);
			} else {
				StartCoroutine(FreeNextFrame(preview));
			}
		}

		private IEnumerator FreeNextFrame(Preview preview)
		{
			yield return null;
			// Shown again in the meantime: it is in use, not free.
			if (!preview.IsShown) {
				Free(preview);
			}
		}

		private void Free(Preview preview)
		{
			GUIAura aura = preview.Target.GetComponentInChildren<GUIAura>();
			if (aura != null) {
				aura.ShowAura(preview.Holder, false, null);
			}
			preview.Holder.gameObject.SetActive(false);
		}

		#endregion

		#region Visibility

		/// <summary>
		/// Hiding records the models shown when the popup opens and hides them; showing brings
		/// back those the same popup hid, so nested popups restore in their own order.
		/// </summary>
		public void TemporaryVisibility(GameObject popup, bool isVisible)
		{
			if (popup == null) {
				return;
			}

			if (!isVisible) {
				List<Preview> hidden = previews.FindAll(n => n.IsShown && n.Holder.gameObject.activeSelf);
				foreach (Preview preview in hidden) {
					preview.Holder.gameObject.SetActive(false);
				}
				hiddenByPopup[popup] = hidden;
			} else if (hiddenByPopup.ContainsKey(popup)) {
				foreach (Preview preview in hiddenByPopup[popup]) {
					preview.Holder.gameObject.SetActive(true);
				}
				hiddenByPopup.Remove(popup);
			}
		}

		public void SetAuraVisibility(bool isOn)
		{
			foreach (Preview preview in previews.FindAll(n => n.IsShown)) {
				GUIAura aura = preview.Target.GetComponentInChildren<GUIAura>();
				if (aura != null) {
					aura.SetAuraVisibility(isOn);
				}
			}
		}

		#endregion

		/// <summary>
		/// Moves the heroes of inventory slots clickedButton and clickedButton + 1 into each other's
		/// places, as the slots themselves were swapped.
		/// </summary>
		public void SwapHero(int clickedButton, float duration, float delay, int loop, LoopType loopType, EaseType easeType)
		{
			InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
			Preview left = FindShown(inventoryStorage.GetSlotWithIndex(clickedButton));
			Preview right = FindShown(inventoryStorage.GetSlotWithIndex(clickedButton + 1));
			if (left != null && right != null) {
				TelretoSwap.Swap(left.Holder, right.Holder, duration, delay, loop, loopType, easeType);
			}
		}
	}
}
