/*
 * Presents one gotcha result, either a weapon or a hero drawn through GUIController's
 * ActorWeaponPanel, with its rank icon, colored name, description and the next, retry or close
 * buttons. The view keeps the weaponGUI and actorGUI objects handed out by that panel so it can
 * show, hide and finally return them; DestroyActorAndWeapon gives them back and also runs from
 * OnDestroy. Init clears both references, sets the fixed button texts and hides both button
 * groups, so a caller shows the group it needs afterwards.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GotchaEffectPopupView : PopupView 
	{
		private GUIWeapon weaponGUI;
		
		private SlotToActor actorGUI;
		
		[SerializeField]
		private UISprite rankIcon;
		
		[SerializeField]
		private UILabel2 nameLabel;
		
		[SerializeField]
		private UILabel2 infoLabel;
		
		[SerializeField]
		private UILabel2 loadingLabel;
		
		[SerializeField]
		private GameObject nextButtons;

		[SerializeField]
		private GameObject finalButtons;
		
		[SerializeField]
		private UILabel2 closeButtonLabel;

		[SerializeField]
		private UILabel2 nextButtonLabel;

		[SerializeField]
		private UILabel2 retryButtonLabel;

		[SerializeField]
		private UILabel2 retryAmountLabel;

		[SerializeField]
		private Vector3 heroPosition;

		public GotchaEffectPopupView(){}

		public override void Init()
		{
			base.Init();

			weaponGUI = null;
			
			actorGUI = null;
			
			if(nextButtonLabel != null)
			{
				nextButtonLabel.text = TextManager.Instance["Gotcha.Blind.Bundle.NextButton"];
			}
			
			if(closeButtonLabel != null)
			{
				closeButtonLabel.text = TextManager.Instance["Gotcha.Blind.CloseButton"];
			}
			
			if(loadingLabel != null)
			{
				loadingLabel.text = TextManager.Instance["Gotcha.Blind.Loading"];
			}
			
			HideAllButtons();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			DestroyActorAndWeapon();
		}

		public void SetRetryPrice(int price, int amount)
		{
			// An amount of exactly 1 uses the single retry text; any other amount, zero included,
			// uses the bundle text.
			if(amount == 1)
			{
				retryButtonLabel.text = TextManager.Instance["Gotcha.Blind.Single.RetryButton"];
			}
			else
			{
				retryButtonLabel.text = TextManager.Instance["Gotcha.Blind.Bundle.RetryButton"];
			}
			
			retryAmountLabel.text = price.ToString();
		}

		public void ShowItemInfo(bool isShow)
		{
			rankIcon.gameObject.SetActive(isShow);
			nameLabel.gameObject.SetActive(isShow);
			infoLabel.gameObject.SetActive(isShow);
		}

		public void ShowLoadingLabel(bool isShow)
		{
			loadingLabel.gameObject.SetActive(isShow);
		}

		public void HideAllButtons()
		{
			nextButtons.SetActive(false);
			finalButtons.SetActive(false);
		}

		public void ShowNextButtons()
		{
			nextButtons.SetActive(true);
			finalButtons.SetActive(false);
		}

		public void ShowFinalButtons()
		{
			nextButtons.SetActive(false);
			finalButtons.SetActive(true);
		}

		public void ShowHeroAndWeapon(bool isShow)
		{
			if(weaponGUI != null)
			{
				weaponGUI.gameObject.SetActive(isShow);
			}
			
			if(actorGUI != null)
			{
				actorGUI.gameObject.SetActive(isShow);
			}
		}
		
		public void DestroyActorAndWeapon()
		{
			// Without a GUIController instance nothing is handed back and both references are
			// kept.
			if(GUIController.Instance != null)
			{
				if(weaponGUI != null)
				{
					GUIController.Instance.ActorWeaponPanel.HideWeaponForOnDestroy(weaponGUI);
				}
				
				if(actorGUI != null)
				{
					GUIController.Instance.ActorWeaponPanel.HideHeroForOnDestroy(actorGUI);
				}
				
				weaponGUI = null;
				actorGUI = null;
			}
		}

		public void SetWeapon(WeaponModel weaponModel)
		{
			// The fourth argument is -1004 plus the parent's local z, cast to int: a parent at z =
			// 4 gives -1000; SetActor passes the same position and arguments.
			weaponGUI = GUIController.Instance.ActorWeaponPanel.ShowWeapon(weaponModel,
			                                                               heroPosition,
			                                                               1.0f,
			                                                               (int)(-1004 + transform.parent.localPosition.z),
			                                                               false,
			                                                               false);
			// Rank, name and description are filled after the weapon is shown; SetActor does the
			// same for the slot's hero.
			SetRank(weaponModel.Rank);
			SetName(weaponModel.GetName());
			SetDescription(TextManager.Instance["Weapon." + weaponModel.Id + ".Description"]);
		}
		
		public void SetActor(SlotModel slotModel)
		{
			actorGUI = GUIController.Instance.ActorWeaponPanel.ShowHero(slotModel,
			                                                            heroPosition,
			                                                            1.0f,
			                                                            (int)(-1004 + transform.parent.localPosition.z),
			                                                            false,
			                                                            false);
			SetRank(slotModel.ActorModel.Rank);
			SetName(slotModel.ActorModel.GetName());
			SetDescription(TextManager.Instance["Hero." + slotModel.ActorModel.Id + ".Description"]);
		}

		private void SetRank(string rank)
		{
			// The rank sets both the icon sprite and the name label's color from RankDataStorage.
			if(rankIcon != null)
			{
				RankDataStorage opStorage = ModelManager.Instance.RankDataStorage;
				rankIcon.spriteName = opStorage.GetIconName(rank);
				nameLabel.color = opStorage.GetFontColor(rank);
			}
		}
		
		private void SetName(string name)
		{
			if(nameLabel != null)
			{
				nameLabel.text = name;
			}
		}
		
		private void SetDescription(string desc)
		{
			if(infoLabel != null)
			{
				infoLabel.text = desc;
			}
		}
	}
}
