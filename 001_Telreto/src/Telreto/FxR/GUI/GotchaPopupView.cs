/*
 * Fills in and animates a result popup showing one gained weapon, hero or shop item, with its
 * name, rank ribbon, experience gauge and success effects. Init resets the state and localises the
 * fixed labels. It must run before SetSuccess, because it records the level-up label's original
 * effect colour. SetWeapon, SetActor and SetItem each wait one frame before asking the shared
 * ActorWeaponPanel to draw the model, and they keep the returned object so OnDestroy can hand it
 * back. ShowLevelUp and ShowRankUp drive a HOTween slide-and-bounce on one shared label.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
	public class GotchaPopupView : PopupView
	{
		[SerializeField] private GameObject OKButton;
		[SerializeField] private GameObject resultButtons;
		[SerializeField] private GameObject retrainButton;
		[SerializeField] private GameObject dialogBox;
		[SerializeField] private UILabel2 dialog;
		[SerializeField] private UILabel2 title;

		[SerializeField] private GameObject infoPanel;
		[SerializeField] private UILabel2 count;
		[SerializeField] private UISprite bubble;
		[SerializeField] private UILabel2 itemName;
		[SerializeField] private UILabel2 itemType;
		[SerializeField] private UISprite itemRank;

		[SerializeField] private List<UISprite> ribbonTopParts;
		[SerializeField] private List<UISprite> ribbonBottomParts;
		[SerializeField] private UILabel2 rankName;

		[SerializeField] private Vector3 heroPosition;

		[SerializeField] private UILabel2 upgradeLabel;

		[SerializeField] private StableLabels stableLabels;

		/// <summary>
		/// Captured from labelLevelup in SetLabels. SetSuccess restores it for an empty or normal
		/// grade, after GOOD or GREAT have overwritten the effect colour.
		/// </summary>
		private Color levelupLabelOriginalColor;


		[SerializeField] private UISlider expGauge;
		[SerializeField] private UILabel2 expPercentLabel;
		[SerializeField] private UILabel2 maxLevelLabel;

		[SerializeField] private GameObject goodSuccess;
		[SerializeField] private GameObject greatSuccess;

		/// <summary>
		/// Objects returned by ActorWeaponPanel. OnDestroy hands each non-null one back through the
		/// panel's matching Hide...ForOnDestroy call.
		/// </summary>
		private GUIWeapon weaponGUI;
		private SlotToActor actorGUI;
		private GUIShopItem itemGUI;
		[Serializable]
		class StableLabels{
			[SerializeField] public UILabel2 labelSell;
			[SerializeField] public UILabel2 labelMain;
			[SerializeField] public UILabel2 GoodSuccessLabel;
			[SerializeField] public UILabel2 GreatSuccessLabel;
			[SerializeField] public UILabel2 ConfirmButtonLabel;
			[SerializeField] public UILabel2 labelRegotcha;
			[SerializeField] public UILabel2 labelLevelup;
			[SerializeField] public UILabel2 labelRetrain;
		}


		public override void Init()
		{
			base.Init();
			// Clearing these means OnDestroy only releases models shown after this Init.
			weaponGUI = null;
			actorGUI = null;
			itemGUI = null;

			SetLabels();

			goodSuccess.SetActive(false);
			greatSuccess.SetActive(false);

			maxLevelLabel.gameObject.SetActive(false);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if(GUIController.Instance != null){
				if(weaponGUI != null){
					GUIController.Instance.ActorWeaponPanel.HideWeaponForOnDestroy(weaponGUI);
				}
				if(actorGUI != null){
					GUIController.Instance.ActorWeaponPanel.HideHeroForOnDestroy(actorGUI);
				}
				if(itemGUI != null){
					GUIController.Instance.ActorWeaponPanel.HideShopItemForOnDestroy(itemGUI);
				}
			}

			// Stops any slide or shake tween still running on the upgrade label's transform before
			// the popup goes away.
			if(upgradeLabel != null) HOTween.Kill (upgradeLabel.transform);
		}

		public void setCloseButtonLabel()
		{
			// Replaces the main button text that SetLabels set with close text.
			stableLabels.labelMain.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.Close"];
		}

		private void SetLabels()
		{
			stableLabels.GoodSuccessLabel.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.GoodSuccessLabel"];
			stableLabels.GreatSuccessLabel.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.GreatSuccessLabel"];
			stableLabels.ConfirmButtonLabel.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.ConfirmButtonLabel"];

			// 일단 멤버 중 하나라도 null인 경우 생략(에러 문구 없애기)
			if(stableLabels.labelMain != null && stableLabels.labelRegotcha != null && stableLabels.labelSell != null && stableLabels.labelLevelup && stableLabels.labelRetrain != null){
				stableLabels.labelMain.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.Main"];
				stableLabels.labelSell.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.Sell"];
				stableLabels.labelRegotcha.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.ReGotcha"];
				stableLabels.labelLevelup.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.LevelUp"];
				stableLabels.labelRetrain.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.NextTrain"];
			}

			levelupLabelOriginalColor = stableLabels.labelLevelup.effectColor;

			maxLevelLabel.text = TextManager.Instance["Forge.FullLevelShort"];
		}

		public void SetWeapon(WeaponModel weaponModel)
		{
			SetBubble(false);

			// At max level the gauge and percentage are hidden. The max-level tag appears only for
			// levels above 1, so a level 0 or 1 item at max level shows neither.
			if(weaponModel.IsMaxLevel){
				expGauge.gameObject.SetActive(false);
				expPercentLabel.gameObject.SetActive(false);
				if(weaponModel.Level==1 || weaponModel.Level==0){
					maxLevelLabel.gameObject.SetActive(false);
				}else{
					maxLevelLabel.gameObject.SetActive(true);
				}
			}else{
				maxLevelLabel.gameObject.SetActive(false);
				SetExpInfo(weaponModel.CurExp, weaponModel.MaxExp);
			}

			// Waits one frame before asking ActorWeaponPanel to draw the weapon. The int argument
			// is -1004 plus the parent's local z, so parent z 4 gives -1000. The returned object
			// is kept for OnDestroy and, if present, passed to TurnOnTargetMove.
			StartCoroutine(DoAfter1Frame(()=>
			                             {
				weaponGUI = GUIController.Instance.ActorWeaponPanel.ShowWeapon(weaponModel, heroPosition, 1f, (int)(-1004f + transform.parent.localPosition.z), false, false);
				if(weaponGUI != null)
				{
					TurnOnTargetMove(weaponGUI.transform);
				}
			}));
		}
		
		/// <summary>
		/// Grades are compared case-sensitively. "GREAT" or "GOOD" shows its effect object, starts
		/// every GUIFirework under it and copies that grade label's effect colour to the level-up
		/// label. Null, empty or any other string hides both effects and restores the original
		/// colour.
		/// </summary>
		public void SetSuccess(string successGrade)
		{
			if(string.IsNullOrEmpty(successGrade))
			{
				goodSuccess.SetActive(false);
				greatSuccess.SetActive(false);
				stableLabels.labelLevelup.effectColor = levelupLabelOriginalColor;
			}
			else if(successGrade == "GREAT")
			{
				goodSuccess.SetActive(false);
				greatSuccess.SetActive(true);

				GUIFirework[] fireworks = greatSuccess.GetComponentsInChildren<GUIFirework>();
				
				foreach(GUIFirework fw in fireworks)
				{
					fw.ShowFirework(transform, true);
				}
				stableLabels.labelLevelup.effectColor = stableLabels.GreatSuccessLabel.effectColor;
			}
			else if(successGrade == "GOOD")
			{
				goodSuccess.SetActive(true);
				greatSuccess.SetActive(false);

				GUIFirework[] fireworks = goodSuccess.GetComponentsInChildren<GUIFirework>();
				
				foreach(GUIFirework fw in fireworks)
				{
					fw.ShowFirework(transform, true);
				}
				stableLabels.labelLevelup.effectColor = stableLabels.GoodSuccessLabel.effectColor;
			}
			else // NORMAL
			{
				goodSuccess.SetActive(false);
				greatSuccess.SetActive(false);
				stableLabels.labelLevelup.effectColor = levelupLabelOriginalColor;
			}
		}
		
		/// <summary>
		/// Works like SetWeapon for a hero: the gauge or max-level tag comes from
		/// slotModel.ActorModel, and after one frame the hero is drawn and kept in actorGUI.
		/// </summary>
		public void SetActor(SlotModel slotModel)
		{
			SetBubble(false);

			if(slotModel.ActorModel.IsMaxLevel){
				expGauge.gameObject.SetActive(false);
				expPercentLabel.gameObject.SetActive(false);

				if(slotModel.ActorModel.Level==1 || slotModel.ActorModel.Level==0){
					maxLevelLabel.gameObject.SetActive(false);
				}else{
					maxLevelLabel.gameObject.SetActive(true);
				}
			}else{
				maxLevelLabel.gameObject.SetActive(false);
				SetExpInfo(slotModel.ActorModel.CurExp, slotModel.ActorModel.MaxExp);
			}

			StartCoroutine(DoAfter1Frame(()=>
			                             {
				actorGUI = GUIController.Instance.ActorWeaponPanel.ShowHero(slotModel, heroPosition, 1f, (int)(-1004f + transform.parent.localPosition.z), false, false);
				if(actorGUI != null)
				{
					TurnOnTargetMove(actorGUI.transform);
				}
			}));
		}

		/// <summary>
		/// Yielding a plain value makes Unity resume the coroutine on the next frame, so the action
		/// runs one frame after the call that started it.
		/// </summary>
		private IEnumerator DoAfter1Frame(Action action){
			yield return 1f;
			if(action!= null){
				action();
			}
		}



		private bool CheckGlobal(Vector3 position){
			if(System.Math.Abs(position.x) + System.Math.Abs(position.y) > 10.0f){
				return false;
			}
			return true;
		}

		/// <summary>
		/// Shows the amount bubble, so amount 5 gives "x5". Only ITEM_BERSERK and ITEM_REVIVAL draw
		/// an item, each with its own sprite name. Any other type leaves only the bubble.
		/// </summary>
		public void SetItem(GotchaType gotchaType, int amount)
		{
			SetBubble (true, amount);

			switch(gotchaType)
			{
			case GotchaType.ITEM_BERSERK:
				StartCoroutine(DoAfter1Frame(()=>{
					// Unlike weapons and heroes, the parent z is scaled by -10 here: parent z 4
					// gives -1004 - 40 = -1044.
					itemGUI = GUIController.Instance.ActorWeaponPanel.ShowShopItem(amount, "shop_berserk", heroPosition, (int)(-1004f + -10f * transform.parent.localPosition.z), 1f, false, false);
					if(itemGUI != null)
					{
						TurnOnTargetMove(itemGUI.transform);
					}
				}));
				break;
			case GotchaType.ITEM_REVIVAL:
				StartCoroutine(DoAfter1Frame(()=>{
					itemGUI = GUIController.Instance.ActorWeaponPanel.ShowShopItem(amount, "shop_resurrection", heroPosition, (int)(-1004f + -10f * transform.parent.localPosition.z), 1f, false, false);
					if(itemGUI != null)
					{
						TurnOnTargetMove(itemGUI.transform);
					}
				}));
				break;
			}
		}
		

		
		public void SetOKButtonEnable(bool enable)
		{
			OKButton.SetActive(enable);
		}
		
		public void SetResultButtonEnable(bool enable)
		{
			resultButtons.SetActive(enable);
		}

		public void SetRetrainButtonEnable(bool enable)
		{
			retrainButton.SetActive(enable);
		}

		/// <summary>
		/// The title is hidden while the dialog box is visible and shown again when it is hidden.
		/// </summary>
		public void SetDialogBoxEnable(bool enable){
			dialogBox.SetActive(enable);
			title.enabled = !enable;
		}
		public void SetDialog(string dialogString)
		{
			dialog.text = dialogString;
		}

		public void SetGotchaTitle(string titlename)
		{
			title.text = titlename;
		}
		
		/// <summary>
		/// A level of -1 or 0 leaves the name bare. Any other level adds a prefix, so level 3 and
		/// name Sword give "Lv.3 Sword". The rank's font colour is applied to both the name and the
		/// max-level tag.
		/// </summary>
		public void SetName(string name, string rank, int level)
		{
			RankDataStorage rankDataStorage = ModelManager.Instance.RankDataStorage;



			Color     color       = rankDataStorage.GetFontColor (rank);
			
			itemRank.spriteName   = rankDataStorage.GetIconName (rank);
			
			if(level != -1 && level != 0){
				itemName.text         = "Lv." + level.ToString() + " " + name;
			}else{
				itemName.text         = name;
			}
			
			itemName.color        = color;
			maxLevelLabel.color	  = color;
		}
		
		public void SetType(string type)
		{
			itemType.text = type;
		}
		
		/// <summary>
		/// Top ribbon pieces take the rank's shadow colour and bottom pieces take its font colour.
		/// The rank string itself becomes the label text.
		/// </summary>
		public void SetRibbon(string rank)
		{
            RankDataStorage rankDataStorage = ModelManager.Instance.RankDataStorage;
			
            foreach(UISprite part in ribbonTopParts)
			{
				part.spriteName = "ribbon_rank_top";
                part.color = rankDataStorage.GetShadowColor(rank);
			}

			foreach(UISprite part in ribbonBottomParts)
			{
				part.spriteName = "ribbon_rank_bottom";
				part.color = rankDataStorage.GetFontColor(rank);
			}

			rankName.text   = rank;
		}
		
		/// <summary>
		/// Only toggles visibility, which is how weapons and heroes hide the bubble. The
		/// two-argument overload also writes the count.
		/// </summary>
		private void SetBubble(bool enabled)
		{
			count.enabled	= enabled;
			bubble.enabled	= enabled;
		}
		
		private void SetBubble(bool enabled, int amount)
		{
			SetBubble (enabled);
			
			count.text = string.Format("x{0}", amount);
		}

		/// <summary>
		/// Drops the label to y -100 and slides it up to -35 over 0.3 s, then hands off to
		/// ShowUpgradeLabelShake. Only y changes; x and z are kept.
		/// </summary>
		public void ShowLevelUp()
		{
			if(upgradeLabel == null){
				return;
			}

			upgradeLabel.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.LevelUp"];
			upgradeLabel.gameObject.SetActive(true);
			upgradeLabel.transform.localPosition = new Vector3(upgradeLabel.transform.localPosition.x, -100, upgradeLabel.transform.localPosition.z);
			HOTween.To(upgradeLabel.transform, 0.3f, new TweenParms()
				.Prop("localPosition", new Vector3(upgradeLabel.transform.localPosition.x, -35, upgradeLabel.transform.localPosition.z))
				.Ease(EaseType.EaseInQuad)
				.OnComplete(ShowUpgradeLabelShake));
		}

		/// <summary>
		/// Same slide as ShowLevelUp, with rank-up text.
		/// </summary>
		public void ShowRankUp()
		{
			if(upgradeLabel == null){
				return;
			}

			upgradeLabel.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.RankUp"];
			upgradeLabel.gameObject.SetActive(true);
			upgradeLabel.transform.localPosition = new Vector3(upgradeLabel.transform.localPosition.x, -100, upgradeLabel.transform.localPosition.z);
			HOTween.To(upgradeLabel.transform, 0.3f, new TweenParms()
				.Prop("localPosition", new Vector3(upgradeLabel.transform.localPosition.x, -35, upgradeLabel.transform.localPosition.z))
				.Ease(EaseType.EaseInQuad)
				.OnComplete(ShowUpgradeLabelShake));
		}

		/// <summary>
		/// Bounces the label towards y -25 in five yoyo loops of 0.3 s each. It then sets y back to
		/// -35, so the label rests in the same spot however the loops ended.
		/// </summary>
		private void ShowUpgradeLabelShake()
		{
			HOTween.To(upgradeLabel.transform, 0.3f, new TweenParms()
				.Prop("localPosition", new Vector3(upgradeLabel.transform.localPosition.x, -25, upgradeLabel.transform.localPosition.z))
				.Loops(5, LoopType.Yoyo)
				.OnComplete(()=>{
				upgradeLabel.transform.localPosition = new Vector3(upgradeLabel.transform.localPosition.x, -35, upgradeLabel.transform.localPosition.z);
			}));
		}


		// 경험치 게이지 ///////
		private void SetExpInfo(int curExp, int maxExp)
		{
			// The ratio is clamped to 0..1. For example, curExp 45 of maxExp 60 gives 0.75 and
			// "75%", and curExp above maxExp shows a full gauge. The int cast truncates, so 0.999
			// shows "99%".
			float percent = ((float)curExp) / ((float)maxExp);
			
			percent = Math.Max(0f, percent);
			percent = Math.Min(1f, percent);
			
			
			expGauge.sliderValue = percent;
			
			int percentInt = (int)(percent * 100.0f);
			
			expPercentLabel.text = percentInt.ToString() + "%";
		}
	}
}
