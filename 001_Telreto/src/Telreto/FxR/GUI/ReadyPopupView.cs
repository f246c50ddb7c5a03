/*
 * Pre-game popup that shows the player's money, consumable item counts, slot thumbnails, a
 * previewed hero's stats and option icons, and party bonus status, and switches which start
 * buttons are visible. Init fills the fixed labels and subscribes to item, slot and user-data
 * change events, then runs each handler once so the labels start current; OnDestroy removes those
 * handlers. SetPreviewActor stores the chosen slot in slotToUse, which ShowHero, SetActiveHero and
 * OnDestroy then use to show or hide the hero model. SetPartyInfo records the party type and the
 * owned members in subPartyMembers, and CheckFriendParty later adds a friend's hero to that list
 * and tests the parties in SubPartyList in order, stopping at the first complete one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Telreto.FxR.Common;
using Telreto.FxR.Api;
using System.Linq;

namespace Telreto.FxR.GUI
{
	public class ReadyPopupView : PopupView
	{
		[SerializeField]
		UILabel2 rubyLabel;
		
		[SerializeField]
		UILabel2 priceLabel;
		[SerializeField]
		UISprite priceType;
		
		[SerializeField]
		UILabel2 berserkAmount;
		[SerializeField]
		UILabel2 revivalAmount;
		[SerializeField]
		UILabel2 shieldAmount;
		[SerializeField]
		UILabel2 rubyplusAmount;
		[SerializeField]
		UILabel2 magnetAmount;
		
		/// <summary>
		/// Indexed by the ShopItemType ordinal, so it needs at least five rings in enum order.
		/// </summary>
		[SerializeField]
		List<UISprite> selectedRings;
		
		[SerializeField]
		UILabel2 itemName;
		[SerializeField]
		UILabel2 itemDescription;

		/// <summary>
		/// The whole vector is passed to ShowHero as the position; its z, truncated to int and
		/// added to the parent's truncated local z, is also passed as a separate int.
		/// </summary>
		[SerializeField]
		Vector3 heroPosition;

		[SerializeField]
		UILabel2 damage;
		[SerializeField]
		UILabel2 attackSpeed;
		/// <summary>
		/// One icon object per option; SetSkillInfo fills them from index 0 and hides the rest.
		/// </summary>
		[SerializeField]
		List<GameObject> optionSet;
		[SerializeField]
		UISprite actorRank;
		[SerializeField]
		UISprite weaponRank;
		[SerializeField]
		UILabel2 availableFriends;

		/// <summary>
		/// Set only by SetPreviewActor; while null, ShowHero and the hide calls do nothing.
		/// </summary>
		SlotModel slotToUse;

		[SerializeField]
		StableLabels stableLabels;

		/// <summary>
		/// Groups the fixed-text labels that SetDefaultLabels fills once from TextManager.
		/// </summary>
		[Serializable]
		class StableLabels {
			[SerializeField]
			public UILabel2 labelItem;
			[SerializeField]
			public UILabel2 labelPlayWithFriend;
			[SerializeField]
			public UILabel2 labelStartNormal;
			[SerializeField]
			public UILabel2 labelStartHell;
			[SerializeField]
			public UILabel2 labelStartBlockHell;
			[SerializeField]
			public UILabel2 labelStartBlitz;
			[SerializeField]
			public UILabel2 labelStartBlockBlitz;
			[SerializeField]
			public UILabel2 labelStartStory;

			[SerializeField]
			public UILabel2 labelNormal;
			[SerializeField]
			public UILabel2 labelHell;
			[SerializeField]
			public UILabel2 labelBlockHell;
			[SerializeField]
			public UILabel2 labelBlitz;
			[SerializeField]
			public UILabel2 labelBlockBlitz;
			[SerializeField]
			public UILabel2 labelStory;

			[SerializeField]
			public UILabel2 labelBuy;
			[SerializeField]
			public UILabel2 labelStartNormalFull;

			[SerializeField]
			public UILabel2 labelPartyPreview;
			[SerializeField]
			public UILabel2 labelPartyButton;

			[SerializeField]
			public UILabel2 labelModeSelect;

			/// <summary>
			/// Every start button shares the Start text, and the block variants reuse the Hell and
			/// Blitz texts; the two party labels are passed in because they are fields of the outer
			/// view.
			/// </summary>
			public void SetDefaultLabels(UILabel2 partyTitle, UILabel2 partyEffectOn)
			{
				labelItem.text = TextManager.Instance["GamePlay.StableLabels.Item"];
				labelPlayWithFriend.text = TextManager.Instance["GamePlay.StableLabels.PlayWithFriend"];
				labelStartNormal.text = TextManager.Instance["GamePlay.StableLabels.Start"];
				labelStartStory.text = TextManager.Instance["GamePlay.StableLabels.Start"];
				labelStartHell.text = TextManager.Instance["GamePlay.StableLabels.Start"];
				labelStartBlockHell.text = TextManager.Instance["GamePlay.StableLabels.Start"];
				labelStartBlitz.text = TextManager.Instance["GamePlay.StableLabels.Start"];
				labelStartBlockBlitz.text = TextManager.Instance["GamePlay.StableLabels.Start"];

				labelNormal.text = TextManager.Instance["GamePlay.StableLabels.Normal"];
				labelHell.text = TextManager.Instance["GamePlay.StableLabels.Hell"];
				labelBlockHell.text = TextManager.Instance["GamePlay.StableLabels.Hell"];
				labelBlitz.text = TextManager.Instance["GamePlay.StableLabels.Blitz"];
				labelBlockBlitz.text = TextManager.Instance["GamePlay.StableLabels.Blitz"];
				labelStory.text = TextManager.Instance["GamePlay.StableLabels.Story"];


				labelBuy.text = TextManager.Instance["GamePlay.StableLabels.Buy"];
				partyTitle.text = TextManager.Instance["GamePlay.StableLabels.PartyInfo.Title"];
				partyEffectOn.text = TextManager.Instance["GamePlay.StableLabels.PartyInfo.Effect"];
				labelStartNormalFull.text = TextManager.Instance["GamePlay.StableLabels.Start"];
				labelPartyButton.text = TextManager.Instance["GamePlay.StableLabels.PartyManage"];
				labelPartyPreview.text = TextManager.Instance["GamePlay.StableLabels.PartyPreview"];
				labelModeSelect.text = TextManager.Instance["GamePlay.StableLabels.ModeChange"];
			}
		}

		/// <summary>
		/// SettingPartyList indexes entries 0 to 3 directly, so at least four are required; entry 3
		/// is the one hidden for three-member parties.
		/// </summary>
		[SerializeField]
		List<PartyMembersInfo> partyMembersList = new List<PartyMembersInfo>();

		/// <summary>
		/// One thumbnail per inventory slot; entry 3 is also set by SetFriendCharacterThumbnail,
		/// and entry 0's first texture becomes the empty-slot image.
		/// </summary>
		[SerializeField]
		List<UITexture> currentActorList = new List<UITexture>();

		/// <summary>
		/// Captured lazily from currentActorList[0] before any thumbnail is written over it, then
		/// reused for every empty slot.
		/// </summary>
		Texture emptySlotTexture = null;

		[SerializeField]
		UILabel2 bonusName;
		[SerializeField]
		UILabel2 partyTitle;
		[SerializeField]
		UILabel2 nonePartyTitle;
		[SerializeField]
		UILabel2 partyEffectOn;
		[SerializeField]
		UISlicedSprite partyOutline;

		[SerializeField]
		UISlicedSprite partyBackground;
		[SerializeField]
		GameObject nonBackgroundObject;
		[SerializeField]
		UIButtonMessage gameStartButton;
		[SerializeField]
		UIButtonMessage gameStartButtonFull;
		[SerializeField]
		UIButtonMessage hellButton_Hell;
		[SerializeField]
		GameObject blitzStartButton;
		[SerializeField]
		GameObject modeChangeButton;
		[SerializeField]
		UIButtonMessage storyStartButton;
		
		[SerializeField]
		Vector3 fullPartyOutlinePosition;

		[SerializeField]
		GameObject partyMemberInfo;
		/// <summary>
		/// Holds the index of the last party member SetPartyInfo left unmatched; -1 until then.
		/// </summary>
		int returnIndex = -1;

		/// <summary>
		/// Null means no party; CheckFriendParty does nothing while it is null.
		/// </summary>
		string partyType;
		string heroCheckName = null;

		/// <summary>
		/// Alpha values for a member's profile texture when matched (On) or not (Off).
		/// </summary>
		[SerializeField]
		float partyBonusOn;
		[SerializeField]
		float partyBonusOff;

		/// <summary>
		/// Background colours paired with partyBonusOn and partyBonusOff in SetBlind.
		/// </summary>
		[SerializeField]
		Color fadeOff;
		[SerializeField]
		Color fadeOn;

		/// <summary>
		/// Colour of bonusName when the party effect is on or off.
		/// </summary>
		[SerializeField]
		Color labelOnColor;
		[SerializeField]
		Color labelOffColor;

		/// <summary>
		/// Party keys; each is converted with ToString to look up PartyBonusDictionary in
		/// CheckFriendParty.
		/// </summary>
		ArrayList subPartyList = new ArrayList();


		/// <summary>
		/// Actor ids of party members found in the player's own slots; CheckFriendParty appends the
		/// friend's hero to it while testing.
		/// </summary>
		List<string> subPartyMembers = new List<string>();
		public ArrayList SubPartyList {
			get { return subPartyList; }
			set { subPartyList = value; }
		}

		/// <summary>
		/// Found in Init and swapped by ToggleScreen.
		/// </summary>
		GameObject listOverlayPanel = null;
		GameObject listPanel = null;
		
		/// <summary>
		/// The party panel is reset and the label handlers are run only after the events are
		/// subscribed, so no change between the two is missed.
		/// </summary>
		public override void Init()
		{
			base.Init();

			stableLabels.SetDefaultLabels(this.partyTitle, this.partyEffectOn);
			
			ItemStorage itemStorage = ModelManager.Instance.ItemStorage;
			if(itemStorage != null)
				itemStorage.ItemChanged += OnItemsChanged;
			
			InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
			if(inventoryStorage != null)
				inventoryStorage.SlotChanged += OnSlotsChanged;
			
			UserDataStorage userDataStorage = ModelManager.Instance.UserDataStorage;
			if(userDataStorage != null)
				userDataStorage.UserDataChangedEvent += OnMoneyRetrieved;
			
			// Both child components must exist; otherwise reading gameObject on the null result
			// throws.
			listOverlayPanel = GetComponentInChildren<FriendListSorter>().gameObject;
			listPanel = GetComponentInChildren<InventoryListController>().gameObject;

			SettingPartyList();
			OnMoneyRetrieved();
			OnItemsChanged();
			OnSlotsChanged();

			gameStartButtonFull.gameObject.SetActive(false);

			// Both start buttons now share one GameObject name; only one is visible at a time,
			// since SetInvalidOtherMode shows the full button and hides the normal one.
			gameStartButtonFull.gameObject.name = gameStartButton.gameObject.name;
	
			// check hell open.	
			bool blitzActivation = ModelManager.Instance.AdventureLevelStorage.CurBlitzModeOpen;
			// Hell mode needs a best score of at least 100000, so 99999 keeps it hidden.
			bool hellActivation = ModelManager.Instance.UserDataStorage.MaxScore >= 100000;

			// maintenance check.
			if (blitzActivation == false)
			{
				// Hell is forced off when the cached config_ui table has using_blitz_mode set to
				// "Y"; a missing key or a non-string value counts as off. The hell button is only
				// touched when blitz is closed.
				var cache = ApiManager.Instance.Cache;
				if (cache["config_ui"] is Hashtable)
				{
					var config_ui = cache["config_ui"] as Hashtable;
					string usingBlitz = config_ui.ContainsKey("using_blitz_mode") ? config_ui["using_blitz_mode"] as string : "N";
					if (usingBlitz == "Y")
					{
						hellActivation = false;
					}
				}

				EnableHellModeButton(hellActivation);
			}
			EnableBlitzModeButton(blitzActivation);

			// hide
			storyStartButton.gameObject.SetActive(false);

            // The party info panel is shown only when the localization enables parties.
            partyMemberInfo.SetActive(LocalizationManager.Instance.UseParty());
        }
			
		/// <summary>
		/// Hides the previewed hero and removes the three handlers Init added.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			if(GUIController.Instance != null && GUIController.Instance.ActorWeaponPanel != null && slotToUse != null)
				GUIController.Instance.ActorWeaponPanel.HideHeroForOnDestroy(slotToUse);

			if(ModelManager.Instance != null && ModelManager.Instance.ItemStorage != null)
				ModelManager.Instance.ItemStorage.ItemChanged -= OnItemsChanged;

			if(ModelManager.Instance != null && ModelManager.Instance.UserDataStorage != null)
				ModelManager.Instance.UserDataStorage.UserDataChangedEvent -= OnMoneyRetrieved;
			
			InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
			if(inventoryStorage != null)
				inventoryStorage.SlotChanged -= OnSlotsChanged;
		}

		/// <summary>
		/// Leaves only the full-width start button visible, with no mode change.
		/// </summary>
		public void SetInvalidOtherMode()
		{
			if(gameStartButtonFull != null)
			{
				gameStartButtonFull.gameObject.SetActive(true);
			}
			
			gameStartButton.gameObject.SetActive(false);
			hellButton_Hell.gameObject.SetActive(false);
			blitzStartButton.SetActive(false);
			
			modeChangeButton.SetActive(false);
		}
		
		/// <summary>
		/// Each Enable*ModeButton call shows the mode change button again, even after
		/// SetInvalidOtherMode or SetStoryMode hid it.
		/// </summary>
		public void EnableNormalModeButton(bool enabled)
		{
			gameStartButton.gameObject.SetActive(enabled);

			modeChangeButton.SetActive(true);
		}
		
		public void EnableBlitzModeButton(bool enabled)
		{
			blitzStartButton.SetActive(enabled);

			modeChangeButton.SetActive(true);
		}
		
		public void EnableHellModeButton(bool enabled)
		{
			hellButton_Hell.gameObject.SetActive(enabled);

			modeChangeButton.SetActive(true);
		}

		/// <summary>
		/// Shows only the story start button and hides the other start buttons and the mode change.
		/// </summary>
		public void SetStoryMode()
		{
			storyStartButton.gameObject.SetActive(true);

			gameStartButton.gameObject.SetActive(false);
			hellButton_Hell.gameObject.SetActive(false);
			blitzStartButton.SetActive(false);

			modeChangeButton.SetActive(false);
		}

		/// <summary>
		/// Disabling only hides the model when a slot has been previewed.
		/// </summary>
		public void SetActiveHero(bool enable) {
			if (enable) {
				ShowHero();
			}
			else if (GUIController.Instance != null && GUIController.Instance.ActorWeaponPanel != null)
			{
				if (slotToUse != null)
				{
					GUIController.Instance.ActorWeaponPanel.HideHero(slotToUse);
				}
			}
		}
		
		void OnItemsChanged()
		{
			ItemStorage storage = ModelManager.Instance.ItemStorage;
			
			berserkAmount.text = storage.BerserkCount.ToString();
			revivalAmount.text = storage.RevivalCount.ToString();
			shieldAmount.text = storage.ShieldCount.ToString();
			rubyplusAmount.text = storage.RubyplusCount.ToString();
			magnetAmount.text = storage.MagnetCount.ToString();
		}
		
		/// <summary>
		/// Needs currentActorList to have at least as many entries as SlotList; filled slots get
		/// the actor skin's thumbnail, empty ones the captured placeholder.
		/// </summary>
		void OnSlotsChanged()
		{
			if(emptySlotTexture == null)
				emptySlotTexture = currentActorList[0].mainTexture;
				
			InventoryStorage storage = ModelManager.Instance.InventoryStorage;
			for(int i= 0; i < storage.SlotList.Count; i++)
			{
				if(storage.SlotList[i].ActorModel != null)
				{
					Texture tex = ResourceManager.Instance.LoadThumbResource(storage.SlotList[i].ActorModel.skinName);
					currentActorList[i].mainTexture = tex;
				}
				else
				{
					Texture tex = emptySlotTexture;
					currentActorList[i].mainTexture = tex;
				}
			}
		}
		
		/// <summary>
		/// The money label is optional; without it nothing is shown.
		/// </summary>
		public void OnMoneyRetrieved()
		{
			if(rubyLabel != null)
				rubyLabel.text = ModelManager.Instance.UserDataStorage.Money.ToString();
		}
		
		/// <summary>
		/// The enum order must match the order of selectedRings.
		/// </summary>
		public enum ShopItemType { BERSERK,REVIVAL,SHIELD,RUBYPLUS,MAGNET }
		
		/// <summary>
		/// Turns every ring off, then turns on only the one for the given type.
		/// </summary>
		public void SetRings(ShopItemType type)
		{
			selectedRings[(int)ShopItemType.BERSERK].enabled = false;
			selectedRings[(int)ShopItemType.REVIVAL].enabled = false;
			selectedRings[(int)ShopItemType.SHIELD].enabled = false;
			selectedRings[(int)ShopItemType.RUBYPLUS].enabled = false;
			selectedRings[(int)ShopItemType.MAGNET].enabled = false;
			
			switch(type)
			{
			case ShopItemType.BERSERK:
				selectedRings[(int)ShopItemType.BERSERK].enabled = true;
				break;
				
			case ShopItemType.REVIVAL:
				selectedRings[(int)ShopItemType.REVIVAL].enabled = true;
				break;
				
			case ShopItemType.SHIELD:
				selectedRings[(int)ShopItemType.SHIELD].enabled = true;
				break;
				
			case ShopItemType.RUBYPLUS:
				selectedRings[(int)ShopItemType.RUBYPLUS].enabled = true;
				break;
				
			case ShopItemType.MAGNET:
				selectedRings[(int)ShopItemType.MAGNET].enabled = true;
				break;
			}
		}
		
		/// <summary>
		/// Cash uses the player's crystal sprite name, Money uses the ruby sprite, and any other
		/// type clears the sprite.
		/// </summary>
		public void SetPriceType(ShopStorage.PriceType type)
		{
			string spriteName = string.Empty;
			if(type == ShopStorage.PriceType.Cash)
			{
				spriteName = ModelManager.Instance.UserDataStorage.CrystalType;
			}
			else if(type == ShopStorage.PriceType.Money)
				spriteName = "common_ruby";
			
			priceType.spriteName = spriteName;
		}

		public void SetPrice(string price)
		{
			priceLabel.text = price;
		}

		public void SetItemName(string name)
		{
			itemName.text = name;
		}

		public void SetItemDescription(string des)
		{
			itemDescription.text = des;
		}

		/// <summary>
		/// Each panel is flipped on its own, so two panels in opposite states stay opposite.
		/// </summary>
		public void ToggleScreen() {
			if (listOverlayPanel != null && listPanel != null) {
				listOverlayPanel.SetActive(!listOverlayPanel.activeSelf);
				listPanel.SetActive(!listPanel.activeSelf);
			}
		}

		/// <summary>
		/// Shows the hero at 0.9 scale and, when a model comes back, points the target move at it.
		/// </summary>
		public void ShowHero() {
			if(slotToUse != null)
			{
				SlotToActor actor = GUIController.Instance.ActorWeaponPanel.ShowHero(slotToUse, heroPosition, .9f, (int)heroPosition.z + (int)transform.parent.localPosition.z, false);
				if(actor != null) TurnOnTargetMove(actor.transform);
			}
		}

		public void SetPreview(FriendModel friendToUse)
		{
			SetPreviewActor(friendToUse.Slot);
		}
		
		/// <summary>
		/// Hides the previous hero before replacing slotToUse, so only one preview model is shown
		/// at a time.
		/// </summary>
		public void SetPreviewActor(SlotModel slotToUse)
		{
			if(this.slotToUse != null)
			{
				GUIController.Instance.ActorWeaponPanel.HideHero(this.slotToUse);
			}
			this.slotToUse = slotToUse;

			WeaponModel weapon = slotToUse.WeaponModel;
			ActorModel actor = slotToUse.ActorModel;
			FriendsStorage friendsStorage = ModelManager.Instance.FriendsStorage;
			RankDataStorage rankStorage = ModelManager.Instance.RankDataStorage;

			float cooltime = weapon != null ? weapon.Cooltime : .28f;
			float speed = actor != null ? actor.Speed : 100;
			// Attack speed is cooltime divided by speed/100, with defaults 0.28 and 100; e.g.
			// cooltime 0.28 at speed 140 gives 0.2, printed as "0.2".
			attackSpeed.text = string.Format("{0:0.##}", cooltime / (speed / 100f));
			float weaponAttack = weapon != null ? weapon.Attack : 10;
			float actorAttack = actor != null ? actor.Attack : 0;
			// Damage adds the actor, weapon and slot bonus attack, each truncated to int; with no
			// weapon, the weapon counts as 10.
			damage.text = string.Format("{0}", (int)actorAttack + (int)weaponAttack + (int)slotToUse.BonusAttack);
			
			// Shown as available friends over total app friends.
			availableFriends.text = string.Format("{0}/{1}", friendsStorage.AvailableFriendCount, friendsStorage.AppFriends.Count);
			SetSkillInfo(slotToUse);

			// Rank icons are cleared when the actor or weapon is missing.
			actorRank.spriteName = actor != null ? rankStorage.GetIconName(actor.Rank) : string.Empty;
			weaponRank.spriteName = weapon != null ? rankStorage.GetIconName(weapon.Rank) : string.Empty;

			ShowHero();
		}

		/// <summary>
		/// Actor options always show first. A weapon option the actor already has is skipped and
		/// takes no position, and one outside ActiveOptionList takes a position but stays hidden.
		/// E.g. actor [A,B] and weapon [B,C] without C active give A, B, a hidden slot, then the
		/// rest hidden.
		/// </summary>
		void SetSkillInfo(SlotModel slot) {
			OptionStorage storage = ModelManager.Instance.OptionStorage;

			int nextSkillPosition = 0;
			ActorModel actor = slot.ActorModel;
			WeaponModel weapon = slot.WeaponModel;
			if (actor != null) {
				for (int i = 0; i < actor.OptionList.Count; i++) {
					optionSet[nextSkillPosition].SetActive(true);
					UISprite sprite = optionSet[nextSkillPosition].transform.GetComponentInChildren<UISprite>();
					sprite.spriteName = storage.GetInfo(actor.OptionList[i]).IconSpriteName;
					nextSkillPosition++;
				}
			}
			
			if (weapon != null) {
				for (int i = 0; i < weapon.OptionList.Count; i++) {
					if (actor != null) {
						bool alreadyAdded = false;
						for(int j = 0; j < actor.OptionList.Count; j++) {
							if (actor.OptionList[j] == weapon.OptionList[i])
								alreadyAdded = true;
						}
						if (alreadyAdded)
							continue;
					}
						
					// A null ActiveOptionList shows every weapon option.
					if (slot.ActiveOptionList != null && !slot.ActiveOptionList.Contains(weapon.OptionList[i]))
					{
						optionSet[nextSkillPosition].SetActive(false);
					}
					else
					{
						optionSet[nextSkillPosition].SetActive(true);
						UISprite sprite = optionSet[nextSkillPosition].transform.GetComponentInChildren<UISprite>();
						sprite.spriteName = storage.GetInfo(weapon.OptionList[i]).IconSpriteName;
					}
					nextSkillPosition++;
				}
			}
				
			for (int i = nextSkillPosition; i < optionSet.Count; i++) {
				optionSet[i].SetActive(false);
			}
		}

		/// <summary>
		/// Resets the first four member entries to the dim look and turns the bonus effect off.
		/// </summary>
		public void SettingPartyList() {
			for (int i = 0; i < 4; i ++)
			{
				partyMembersList[i].SetActive(true);
				partyMembersList[i].SetBlind(partyBonusOff, fadeOff);
			}

			partyBackground.enabled = true;
			partyTitle.enabled = true;

			bonusName.enabled = false;
			partyEffectOn.enabled = false;
			partyOutline.enabled = false;

			nonBackgroundObject.SetActive(false);
			nonePartyTitle.gameObject.SetActive(false);
			bonusName.color = labelOffColor;
		}

		/// <summary>
		/// activecount is the member count that turns the bonus on; 3 hides the fourth profile.
		/// </summary>
		public void SetPartyInfo(string partyType, int activecount)
		{
			List<SlotModel> slotList = ModelManager.Instance.InventoryStorage.SlotList;
			ModelManager.Instance.PartyStorage.GetPartyList();
			Dictionary<string, PartyStorage.PartyModel> partyBonusDictionary = ModelManager.Instance.PartyStorage.PartyBonusDictionary;
			this.partyType = partyType;

			int activecheckcount = 0;

			if (partyType != null)
			{
				// Throws KeyNotFoundException when partyType is not a key of the dictionary.
				ArrayList partyMember = partyBonusDictionary[partyType].Members;

				bonusName.enabled = true;
				bonusName.text = partyBonusDictionary[partyType].PartyName.ToString();
				partyTitle.enabled = true;
				partyBackground.enabled = true;

				partyOutline.transform.localPosition = fullPartyOutlinePosition;

				for(int i = 0; i < partyMembersList.Count; i ++)
				{
					partyMembersList[i].SetActive(true);
				}

				//3인 파티인 경우 네 번째 슬롯 비활성
				if(activecount == 3)
				{
					partyMembersList[3].PartyMemberProfile.enabled = false;
					nonBackgroundObject.SetActive(true);
				}
					
				if (LocalizationManager.Instance.UseParty ()) {
					var partyTween = partyOutline.GetComponentInChildren<TelretoTween>();
					partyTween.OnCall("PartyOutline");
				}

				//프로필 사진 설정
				for (int i = 0; i < partyMember.Count; i ++)
				{
					// Members are checked against every slot's actor id, and each match is
					// brightened, flagged and added to subPartyMembers, once per matching slot.
					partyMembersList[i].Init(partyMember[i].ToString());

					for (int j = 0; j < slotList.Count; j ++)
					{
						if(slotList[j].ActorModel != null && partyMember[i].ToString() == slotList[j].ActorModel.Id)
						{
							partyMembersList[i].SetBlind(partyBonusOn, fadeOn);
							partyMembersList[i].ActiveCheck = true;
							subPartyMembers.Add(partyMember[i].ToString());
						}
					}
				}


				// Counts the flagged entries across the whole list and keeps the index of the last
				// unflagged one.
				for(int i = 0; i < partyMembersList.Count; i++)
				{
					if(partyMembersList[i].ActiveCheck)
						activecheckcount++;
					else
						returnIndex = i;
				}

				// The effect turns on only on an exact match; e.g. a four-member party with three
				// owned stays off until CheckFriendParty completes it.
				if(activecheckcount == activecount)
				{
					bonusName.color = labelOnColor;
					partyEffectOn.enabled = true;
					partyOutline.enabled = true;
				}
			}	
			else
			{
				// No party: only the none-party title is shown.
				nonePartyTitle.gameObject.SetActive(true);
				nonePartyTitle.text = TextManager.Instance["Party.NonePartyEffect"];
			}
		}

        //파티 멤버에 친구 추가시 3+1 파티조합이 있을경우 
        public void CheckFriendParty(string heroid)
		{
			// Adds the friend's hero, removes duplicates, and marks each party in order, stopping
			// at the first whose members are all present.
			if (heroid != null && partyType != null)
			{
				Dictionary<string, PartyStorage.PartyModel> partyBonusDictionary = ModelManager.Instance.PartyStorage.PartyBonusDictionary;

				subPartyMembers.Add(heroid);
				bool check = false;
				int removecount = 0;

				var removedupslist = subPartyMembers.Distinct().ToList();
				// removecount is how many duplicate ids were dropped; it is non-zero when the
				// hero, or some earlier id, appeared twice.
				removecount = Math.Abs(removedupslist.Count - subPartyMembers.Count);
				subPartyMembers = removedupslist;

				foreach (var party in subPartyList)
				{
					// Cast<string> throws if a member entry is not a string.
					List<string> members = partyBonusDictionary[party.ToString()].Members.Cast<string>().ToList();

					int checkCount = 0;
					List<string> result = subPartyMembers.Where(x => members.Contains(x)).ToList();
					checkCount = result.Count;

					int listcount = 0;
					// Member entry n shows the party's n-th member, so partyMembersList must be at
					// least as long as each party.
					foreach (var listmember in members)
					{
						if (result.Contains(listmember))
						{
							partyMembersList[listcount].Init(listmember);
							partyMembersList[listcount].SetBlind(partyBonusOn, fadeOn);
							partyMembersList[listcount].ActiveCheck = true;
						}
						else 
						{
							partyMembersList[listcount].Init(listmember);
							partyMembersList[listcount].SetBlind(partyBonusOff,fadeOff);
							partyMembersList[listcount].ActiveCheck = false;
						}

						listcount++;
					}

					bonusName.text = partyBonusDictionary[party.ToString()].PartyName;

					if (checkCount == members.Count)
					{
						bonusName.color = labelOnColor;
						partyEffectOn.enabled = true;
						partyOutline.enabled = true;
						check = true;
						break;
					}
				}

				// With no duplicates, the appended hero is still last and is taken out, so it is
				// not kept; e.g. [a,b,c]+d removes d, while [a,b,c]+a dedupes to [a,b,c] and
				// removes nothing.
				if(removecount == 0)
					subPartyMembers.RemoveAt(subPartyMembers.Count - 1);

				// bonusName keeps the name of the last party tested, shown in the off colour.
				if (!check)
				{
					bonusName.color = labelOffColor;
					partyEffectOn.enabled = false;
					partyOutline.enabled = false;
				}
			}
		}

		/// <summary>
		/// Entry 3 is the friend's slot; a null model shows the empty-slot image.
		/// </summary>
		public void SetFriendCharacterThumbnail(ActorModel model)
		{
			if(emptySlotTexture == null)
				emptySlotTexture = currentActorList[0].mainTexture;

			if (model != null)
			{
				Texture tex = ResourceManager.Instance.LoadThumbResource(model.skinName);
				currentActorList[3].mainTexture = tex;
			}
			else
			{
				Texture tex = emptySlotTexture;
				currentActorList[3].mainTexture = tex;
			}
		}

		[Serializable]
		public class PartyMembersInfo {
			[SerializeField]
			GameObject partymember;
			[SerializeField]
			UITexture partymemberprofile;
			[SerializeField]
			UISlicedSprite background;

			bool activecheck;

			public UITexture PartyMemberProfile {
				get { return this.partymemberprofile; }
			}

			public UISprite Backgrond {
				get { return this.background; }
			}

			public GameObject PartyMember {
				get { return this.partymember;  }
			}

			public bool ActiveCheck {
				get { return this.activecheck; }
				set { this.activecheck = value; }
			}

			/// <summary>
			/// Maps the actor id to its skin name through LocalDataStorage, then loads that
			/// thumbnail.
			/// </summary>
			public void Init(string memberprofilepath)
			{
				PartyMemberProfile.mainTexture = ResourceManager.Instance.LoadThumbResource(ModelManager.Instance.LocalDataStorage.GetActorSkinName(memberprofilepath));
			}

			public void SetActive(bool check)
			{
				partymember.SetActive(check);
			}

			public void SetBlind(float setting, Color fadecolor)
			{
				partymemberprofile.alpha = setting;
				background.color = fadecolor;
			}

			/// <summary>
			/// Adds 20 to x on each call, so repeated calls keep shifting the entry.
			/// </summary>
			public void SetPosition()
			{
				partymember.transform.localPosition += new Vector3(20f, 0f, 0f);
			}
		}
	}
}
