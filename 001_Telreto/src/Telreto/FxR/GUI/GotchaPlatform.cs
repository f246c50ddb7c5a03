/*
 * Controls one gotcha pedestal: its base and rank sprites, a preview of the actor, weapon or item
 * it holds, and an amount bubble for items. Previews are created through the shared
 * ActorWeaponPanel, and the returned handle is stored so RemovePlatformItem can hide it. The base
 * set by SetBase also sets the preview depth and, together with the rank, the highlighted sprite
 * names used by SetBling. Pressing the platform opens an info popup for the assigned model.
 */
using EasyMotion2D;
using Telreto.FxR;
using System;

namespace Telreto.FxR.GUI
{
	public class GotchaPlatform : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		private UISprite baseSprite;
		/// <summary>
		/// Holds the lower-cased base name used by ZValue and SetBling; it is null until SetBase
		/// runs.
		/// </summary>
		private string currentBaseName;
		[UnityEngine.SerializeField]
		private string goldBaseName;
		[UnityEngine.SerializeField]
		private string silverBaseName;
		[UnityEngine.SerializeField]
		private string bronzeBaseName;

		[UnityEngine.SerializeField]
		private UISprite rankSprite;
		private string currentRankName;

		[UnityEngine.SerializeField]
		private UnityEngine.Transform anchor;
		private GUIWeapon weaponGUI;
		private GUIShopItem itemGUI;
		private SlotToActor actorGUI;

		[UnityEngine.SerializeField]
		private UISprite bubble;
		[UnityEngine.SerializeField]
		private UILabel2 count;

		[UnityEngine.SerializeField]
		private string popupPath;

		GotchaModel hasGotchaModel;

		public GotchaModel SetGotchaModel
		{ 
			set { hasGotchaModel = value; } 
		}

		/// <summary>
		/// Gold gives depth -1, silver -2 and bronze -3; any other base, or no base yet, gives 0.
		/// </summary>
		public int ZValue
		{
			get
			{
				switch (currentBaseName)
				{
					case "gold":
						return -1;
					case "silver":
						return -2;
					case "bronze":
						return -3;
					default:
						return 0;
				}
			}
		}

		public void SetRank(string rankName)
		{
			currentRankName = rankName;
			rankSprite.spriteName = ModelManager.Instance.RankDataStorage
				.GetGotchaBaseName(rankName);
		}

		public void SetBase(string baseName)
		{
			// The name is stored and matched in lower case, so "Gold" selects goldBaseName. An
			// unmatched name keeps the current sprite but still makes ZValue return 0.
			currentBaseName = baseName.ToLower();
			switch (baseName.ToLower())
			{
				case "gold":
					baseSprite.spriteName = goldBaseName;
					break;
				case "silver":
					baseSprite.spriteName = silverBaseName;
					break;
				case "bronze":
					baseSprite.spriteName = bronzeBaseName;
					break;
			}
		}

		/// <summary>
		/// Any gotcha type other than actor, weapon or the two item kinds shows no preview.
		/// </summary>
		public void SetPreview(GotchaType gotchaType, GotchaModel t)
		{
			switch (gotchaType)
			{
				case GotchaType.ACTOR:
					SetActor(t.SlotModel);
					break;
				case GotchaType.WEAPON:
					SetWeapon(t.WeaponModel);
					break;
				case GotchaType.ITEM_BERSERK:
				case GotchaType.ITEM_REVIVAL:
					SetItem(gotchaType, t.Amount);
					break;
			}
		}

		private void SetWeapon(WeaponModel weaponModel)
		{
			SetBubble(false);
			// The preview is placed at the anchor's world position at scale 0.66 with the
			// platform's depth, and CheckGlobal's result is passed as the last flag.
			weaponGUI = GUIController.Instance.ActorWeaponPanel
				.ShowWeapon(weaponModel,
				anchor.transform.position,
				0.66f,
				ZValue,
				false, CheckGlobal(anchor.transform.position));
		}

		private void SetActor(SlotModel slotModel)
		{
			SetBubble(false);
			actorGUI = GUIController.Instance.ActorWeaponPanel
				.ShowHero(slotModel,
				anchor.transform.position,
				0.66f,
				ZValue,
				false, CheckGlobal(anchor.transform.position));
		}

		/// <summary>
		/// Returns true when the anchor's |x| + |y| is at most 10; for example, (4, 5) sums to 9
		/// and gives true, while (8, 3) gives false.
		/// </summary>
		bool CheckGlobal(UnityEngine.Vector3 position)
		{
			if (Math.Abs(position.x) + Math.Abs(position.y) > 10f)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		
		/// <summary>
		/// The bubble shows "x" plus the amount, so 3 becomes "x3".
		/// </summary>
		private void SetItem(GotchaType gotchaType, int amount)
		{
			SetBubble(true, amount);

			switch (gotchaType)
			{
				case GotchaType.ITEM_BERSERK:
					 itemGUI = GUIController.Instance.
						ActorWeaponPanel.ShowShopItem(
						amount, "shop_berserk",
						anchor.transform.position, ZValue, 0.66f, false, CheckGlobal(anchor.transform.position));
					break;
				case GotchaType.ITEM_REVIVAL:
					itemGUI = GUIController.Instance.
						ActorWeaponPanel.ShowShopItem(
						amount, "shop_resurrection",
						anchor.transform.position, ZValue, 0.66f, false, CheckGlobal(anchor.transform.position));
					break;
			}
		}

		private void SetBubble(bool enabled)
		{
			count.enabled = enabled;
			bubble.enabled = enabled;
		}

		private void SetBubble(bool enabled, int amount)
		{
			SetBubble(enabled);
			count.text = string.Format("x{0}", amount);
		}

		public void SetBling(bool isOn)
		{
			var rankDataStorage = ModelManager.Instance.RankDataStorage;
			if (isOn)
			{
				// Highlighted names add "_B". The base sprite name is rebuilt from "gotcha_base_"
				// plus the stored base, not from the serialized gold, silver or bronze names.
				baseSprite.spriteName = "gotcha_base_" + currentBaseName + "_B";
				rankSprite.spriteName = rankDataStorage
					.GetGotchaBaseName(currentRankName) + "_B";
			}
			else
			{
				baseSprite.spriteName = "gotcha_base_" + currentBaseName;
				rankSprite.spriteName = rankDataStorage
					.GetGotchaBaseName(currentRankName);
			}
		}

		/// <summary>
		/// Only one preview is removed, checked in the order actor, weapon, item; the removed
		/// reference is cleared afterwards.
		/// </summary>
		public void RemovePlatformItem()
		{
			if (actorGUI != null)
			{
				GUIController.Instance.ActorWeaponPanel.HideHero(actorGUI);
				actorGUI = null;
			}
			else if (weaponGUI != null)
			{
				GUIController.Instance.ActorWeaponPanel.HideWeapon(weaponGUI);
				weaponGUI = null;
			}
			else if (itemGUI != null)
			{
				GUIController.Instance.ActorWeaponPanel.HideShopItem(itemGUI);
				itemGUI = null;
			}
		}

		/// <summary>
		/// The popup type and sound type are sent as enum names, along with the model set through
		/// SetGotchaModel.
		/// </summary>
		public void OnPlatformPressed(UnityEngine.GameObject sender)
		{
			var gotchaPopupEntityMetaData = new GotchaPopupEntityMetaData
			{
				Popup = GotchaPopupType.INFO.ToString(),
				Gotcha = this.hasGotchaModel, 
				SoundType = SoundType.NORMAL_POPUP.ToString()
			};

			GUIController.Instance.OpenEntityPopup(popupPath, gotchaPopupEntityMetaData);
		}
	}
}
