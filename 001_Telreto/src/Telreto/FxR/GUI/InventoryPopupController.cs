/*
 * Drives the inventory popup, where the player browses owned actors and weapons for one party slot
 * and equips, unequips, sells or trains them. Init wires the list, storage and view and defers the
 * first list build and centering by one frame through a coroutine. A working SlotModel,
 * virtualSlotModel, holds what is being previewed and is compared with the stored slot at
 * curSlotNumber to choose button states in Refresh. Sell, train and equip send server API calls
 * behind a loading overlay, and their callbacks close the overlay, log statistics and rebuild the
 * selection. OnInventoryChanged rebuilds the list around the previewed model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Telreto.FxR.Api;


namespace Telreto.FxR.GUI
{
	public class InventoryPopupController : PopupController
	{
		//------------------------------------------------------------------------------------------

		[SerializeField]
		private InventoryPopupView inventoryPopupView;

		/// <summary>
		/// Found among the children in Init; its selection events drive the preview, and its
		/// InventoryTypeToUse decides which tab most handlers act on.
		/// </summary>
		private InventoryListController inventoryListController;

		/// <summary>
		/// May be null; SlotPressed checks for null, but OnInventoryChanged calls SortList on it
		/// without a check.
		/// </summary>
		private ListOverlayPanelController listOverlayPanelController;
		
		/// <summary>
		/// Tab being edited, set by InitBasedOnType and SlotPressed and read by Refresh,
		/// IsCurrentLocked and the equip and sell buttons; it can differ from the list's
		/// InventoryTypeToUse between calls.
		/// </summary>
		private InventoryStorage.EquipType curInventoryType;

		/// <summary>
		/// Index into inventoryStorage.SlotList of the party slot being edited; set only by the
		/// index-based coroutine, so opening by target_id leaves it at its current value (0 on a
		/// fresh instance).
		/// </summary>
		private int curSlotNumber;

		/// <summary>
		/// List position of the model being sold, recorded by OnSellButtonPressed and used by
		/// OnSellSucceed to pick the next model once the list has shrunk; -1 until a sale is
		/// started.
		/// </summary>
		private int previousModelIndex = -1;

		/// <summary>
		/// Sound name played after a successful equip (the actor's quote sound) or sell (the
		/// actor's die sound); empty for weapons.
		/// </summary>
		private string currentVoiceName = string.Empty;
		
		/// <summary>
		/// Working slot holding the actor and weapon being previewed; it is changed freely and
		/// never written to storage, and Refresh compares it with the real slot to decide equip or
		/// unequip.
		/// </summary>
		[SerializeField]
		private SlotModel virtualSlotModel;

		/// <summary>
		/// Popup opened for both the info view and the post-training upgrade view, selected by
		/// GotchaPopupType.
		/// </summary>
		[SerializeField]
		private string popupPath;

		[SerializeField]
		private string trainPopupPath;

		/// <summary>
		/// Inventory key of the last item sent for training, kept so OnTrainSucceed and
		/// OnRetrainButton can find the same model again.
		/// </summary>
		private string tracedTrainInventorykey;

		/// <summary>
		/// True when the previewed model is already in the current slot, so the equip button sends
		/// a null key to unequip.
		/// </summary>
		public bool isUnequipMode;

		/// <summary>
		/// Every UIPanel under the parent, disabled in Init and re-enabled by the coroutine once
		/// the list has been built and centered.
		/// </summary>
		private UIPanel[] panels;

		private InventoryStorage inventoryStorage;

		[SerializeField]
		private SummaryOpenOption summaryOpenOption;
		//------------------------------------------------------------------------------------------

		private void Start(){
		
		}
		
		/// <summary>
		/// Subscribes to the list and storage events, shows the loading overlay, hides the panels
		/// and chooses a coroutine from the metadata: a target_id string centers on that item,
		/// otherwise target_slot (or 0) selects a slot. The target_slot value must unbox as an int.
		/// </summary>
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
			
			inventoryListController = GetComponentInChildren<InventoryListController>();
			listOverlayPanelController = GetComponentInChildren<ListOverlayPanelController>();

			if(inventoryListController != null){
				inventoryListController.SelectedActorChanged += OnListSelectedActorChanged;
				inventoryListController.SelectedWeaponChanged += OnListSelectedWeaponChanged;
			}

			if(ModelManager.Instance.InventoryStorage != null){
				inventoryStorage = ModelManager.Instance.InventoryStorage;
				inventoryStorage.InventoryChanged += OnInventoryChanged;
			}


			// Replaces the serialized reference with the base class's view; the result is null if
			// view is of another type.
			inventoryPopupView = (object)view as InventoryPopupView;
			panels = transform.parent.GetComponentsInChildren<UIPanel>();
			PopupUtil.ShowLoadingOverlayPopupTextKey ("Inventory.InventoryLoading");
			foreach (UIPanel result3 in panels) {
				result3.enabled = false;
			}
			// InitBasedOnType is an argument, so it runs now during Init, setting curInventoryType
			// and the focused slot, while the coroutine body waits one frame.
			if ((metaData ["target_type"] is string)) {
				InventoryItemType result = EnumParser.Parse<InventoryItemType> (metaData ["target_type"] as string, InventoryItemType.ACTOR);
				inventoryPopupView.SetInventoryItemType (result);
				if ((metaData ["target_id"] is string)) {
					StartCoroutine (SetCenterAfter1Frame (metaData ["target_id"] as string, InitBasedOnType (metaData)));
				} else if (metaData ["target_slot"] != null) {
					StartCoroutine (SetCenterAfter1Frame ((int)metaData ["target_slot"], InitBasedOnType (metaData)));
				} else {
					StartCoroutine (SetCenterAfter1Frame (0, InitBasedOnType (metaData)));
				}
			} else if (metaData ["target_slot"] != null) {
				StartCoroutine (SetCenterAfter1Frame ((int)metaData ["target_slot"], InitBasedOnType (metaData)));
			} else {
				StartCoroutine (SetCenterAfter1Frame (0, InitBasedOnType (metaData)));
			}
				
		}
		
		/// <summary>
		/// Parses target_type with ACTOR as the fallback, sets curInventoryType and focuses
		/// target_slot (or slot 0) for that tab, then applies the popup type; the parsed type is
		/// returned so the caller can pass it to the coroutine. Types other than ACTOR and WEAPON
		/// leave curInventoryType unchanged.
		/// </summary>
		private InventoryItemType InitBasedOnType(EntityMetaData metaData){
			InventoryItemType result = EnumParser.Parse<InventoryItemType>(metaData["target_type"] as string, InventoryItemType.ACTOR);;
			switch(result)
			{
			case InventoryItemType.ACTOR:
				
				
				curInventoryType = InventoryStorage.EquipType.Actor;
				
				if(metaData["target_slot"] != null){
					inventoryPopupView.SetFocusedSlot((int)metaData["target_slot"], InventoryStorage.EquipType.Actor);
				}else{
					inventoryPopupView.SetFocusedSlot(0, InventoryStorage.EquipType.Actor);
				}
				break;
				
			case InventoryItemType.WEAPON:
				
				
				curInventoryType = InventoryStorage.EquipType.Weapon;
				
				if(metaData["target_slot"] != null){
					inventoryPopupView.SetFocusedSlot((int)metaData["target_slot"], InventoryStorage.EquipType.Weapon);
				}else{
					inventoryPopupView.SetFocusedSlot(0, InventoryStorage.EquipType.Weapon);
				}
				break;
			}
			SetPopupType(metaData);
			return result;
		}

		/// <summary>
		/// Only the For_sell value changes anything: the equip button is hidden and the view is
		/// marked for selling; a missing or non-string value keeps the normal layout.
		/// </summary>
		private void SetPopupType(EntityMetaData metaData){
			if(metaData["inventory_popup_type"] is string){
				InventoryEntityMetaData.InventoryPopupType popupType = EnumParser.Parse<InventoryEntityMetaData.InventoryPopupType>(metaData["inventory_popup_type"] as string, InventoryEntityMetaData.InventoryPopupType.Normal);
				if(popupType == InventoryEntityMetaData.InventoryPopupType.For_sell){

					inventoryPopupView.SetEquipButtonShown(false);
					inventoryPopupView.isForSell = true;
				}
				
			}
		}
		
		/// <summary>
		/// Removes the handlers added in Init so the list and storage stop calling into this
		/// controller after it is destroyed.
		/// </summary>
		protected override void OnDestroy(){
			base.OnDestroy();
			if(inventoryListController != null){
				inventoryListController.SelectedActorChanged -= OnListSelectedActorChanged;
				inventoryListController.SelectedWeaponChanged -= OnListSelectedWeaponChanged;
			}
			
			if(inventoryStorage != null){
				inventoryStorage.InventoryChanged -= OnInventoryChanged;
			}
		}
		//------------------------------------------------------------------------------------------
		IEnumerator SetCenterAfter1Frame(string id, InventoryItemType type){
			
			// Yielding a plain value makes Unity resume the coroutine on the next frame, after the
			// child list has had a frame to start.
			yield return 1f;
			
			// Opening by inventory key: builds the list for the type and centers on that item; if
			// the list or storage is missing, only the panels and overlay are handled.
			if(inventoryListController != null && inventoryStorage != null){
				switch(type){
				case InventoryItemType.ACTOR:
					SetCenterActor(id);
					break;
				case InventoryItemType.WEAPON:
					SetCenterWeapon(id);
					break;
				}
			}
			
			foreach(UIPanel result in panels) {
				result.enabled = true;
			}

			// Closes the loading overlay shown in Init, then lets the list start reporting
			// selections now that it is centered.
			GUIController.Instance.CloseEntityAllOverlayPanels();
			if (inventoryListController != null) {
				inventoryListController.ShouldCheckSelected = true;
			}
		}
		
		/// <summary>
		/// Opening by slot: stores the slot index, builds the list positioned at the slot's current
		/// model (or 0 if the slot is empty for that type) and runs SlotPressed to fill
		/// virtualSlotModel and the buttons, then logs which tab was opened.
		/// </summary>
		IEnumerator SetCenterAfter1Frame(int index, InventoryItemType type){
		
			yield return 1f;
			
			curSlotNumber = index;
			
			if(inventoryListController != null && inventoryStorage != null){
				SlotModel selected = inventoryStorage.GetSlotWithIndex(index, inventoryStorage.SlotList);
				if(type == InventoryItemType.WEAPON){
					// The weapon preview is shown on the slot's own actor, so the actor is copied
					// before the weapon list is built.
					virtualSlotModel.ActorModel = selected.ActorModel;
					int weaponIndex = (selected.WeaponModel != null) ? inventoryStorage.GetModelCount(selected.WeaponModel) : 0;
					inventoryListController.MakeList(InventoryItemType.WEAPON, weaponIndex);
					SlotPressed(InventoryItemType.WEAPON);
					StatisticsManager.Instance.LogEvent("open_inven_weapon");
				}else if(type == InventoryItemType.ACTOR){			
					int actorIndex = (selected.ActorModel != null) ? inventoryStorage.GetModelCount(selected.ActorModel) : 0;
					inventoryListController.MakeList(InventoryItemType.ACTOR, actorIndex);
					SlotPressed(InventoryItemType.ACTOR, selected);
					StatisticsManager.Instance.LogEvent("open_inven_actor");
				}	
			}
			
			foreach(UIPanel result in panels) {
				result.enabled = true;
			}

			GUIController.Instance.CloseEntityAllOverlayPanels();
			if (inventoryListController != null) {
				inventoryListController.ShouldCheckSelected = true;
			}
		}

		/// <summary>
		/// Weapons opened by key are previewed on the actor in slot 0; the list starts at the
		/// item's position, or 0 when the key is not found, and is centered only when the item
		/// exists.
		/// </summary>
		private void SetCenterWeapon(string invenId){
			virtualSlotModel.ActorModel = inventoryStorage.GetSlotWithIndex(0, inventoryStorage.SlotList).ActorModel;
			WeaponModel targetWeaponModel = inventoryStorage.GetWeaponByKey(invenId);
			int weaponIndex = (targetWeaponModel != null) ? inventoryStorage.GetModelCount(targetWeaponModel) : 0;
			inventoryListController.MakeList(InventoryItemType.WEAPON, weaponIndex);					
			if(targetWeaponModel != null){
				inventoryListController.SetCenterForList(targetWeaponModel);			
			}				
		}
		
		/// <summary>
		/// Same as SetCenterWeapon for actors, without changing the previewed actor in
		/// virtualSlotModel.
		/// </summary>
		private void SetCenterActor(string invenId){
			ActorModel targetActorModel = inventoryStorage.GetActorByKey(invenId);
			int actorIndex = (targetActorModel != null) ? inventoryStorage.GetModelCount(targetActorModel) : 0;
			inventoryListController.MakeList(InventoryItemType.ACTOR, actorIndex);					
			if(targetActorModel != null){
				inventoryListController.SetCenterForList(targetActorModel);	
			}
		}
		//------------------------------------------------------------------------------------------
		public void Sell(InventoryStorage.EquipType equipType, string inventoryKey){
			if(inventoryStorage.IsLocked(equipType, inventoryKey)){
				PopupUtil.ShowAlertPopupTextKey("Inventory.LockedPopup", delegate() {

				});
				return;
			}
			if(!inventoryStorage.HasItem(equipType, inventoryKey)){
				PopupUtil.ShowAlertPopupTextKey("Inventory.NoEquipPopup", delegate() {
				});
				return;
			}
			if(inventoryStorage.IsEquipped(equipType, inventoryKey)){
				PopupUtil.ShowAlertPopupTextKey("Inventory.CannotSellEquippedItemPopup", delegate() {
				});
				return;
			}
			if(equipType == InventoryStorage.EquipType.Actor){
				ActorModel model = inventoryStorage.GetActorByKey(inventoryKey);
				PopupUtil.ShowAlertPopupOKCancel("Gotcha.SellActor",
				                                 new string[]{model.Price.ToString(), TextManager.Instance[("Hero." + model.Id + ".Name")]},
				                                 delegate() {
					SendSell(InventoryStorage.EquipType.Actor,inventoryKey);
					// Remembered here so OnSellSucceed can play the sold actor's die sound.
					currentVoiceName = inventoryStorage.GetActorByKey(inventoryKey).dieSoundName;
				}, delegate() {
				});
			}else if(equipType == InventoryStorage.EquipType.Weapon){
				WeaponModel model = inventoryStorage.GetWeaponByKey(inventoryKey);
				PopupUtil.ShowAlertPopupOKCancel("Gotcha.SellWeapon", 
				                                 new string[]{model.Price.ToString(), TextManager.Instance[("Weapon." + model.Id + ".Name")]},
				                                 delegate() {
					SendSell(InventoryStorage.EquipType.Weapon,inventoryKey);
				}, delegate() {
				});
			}else{
				PopupUtil.ShowAlertPopupTextKey("Gotcha.SellItem", null, delegate() {
				});
			}
		}
		
		/// <summary>
		/// Sends item_type as the API string and the key as a string; the money before the call and
		/// the type are captured in the closure so OnSellSucceed can compute the amount received.
		/// </summary>
		private void SendSell(InventoryStorage.EquipType equipType, string inventoryKey){
			Hashtable parameters = new Hashtable();
			parameters.Add("item_type", ToApiString(equipType));
			parameters.Add("inven_key", inventoryKey);
			
			int prevMoney = ModelManager.Instance.UserDataStorage.Money;
			string prevType = parameters["item_type"] as string;
			PopupUtil.ShowLoadingOverlayPopupTextKey ("Inventory.SellLoading");
			ApiManager.Instance.CallApi("inventory_sell", parameters, delegate(Hashtable datas) { OnSellSucceed(datas, prevMoney, prevType); } , new ApiManager.OnFailed(OnSellFailed));
		}


		
		/// <summary>
		/// Picks the model at the recorded list position for the tab so the preview moves to the
		/// neighbour of the sold item; when the list is now empty nothing is selected. Then
		/// refreshes previews in a GotchaView if one exists and logs the money gained.
		/// </summary>
		private void OnSellSucceed(Hashtable response, int prevMoney, string type){	
			GUIController.Instance.CloseEntityAllOverlayPanels();
			if (inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR && inventoryStorage.Actors.Count != 0) {
				// If the sold item was last, the old index now equals Count: with 5 actors and
				// index 4 sold, Count becomes 4, so the index drops to 3.
				if (previousModelIndex == inventoryStorage.Actors.Count) {
					previousModelIndex--;
				}
				if (SoundController.Instance != null) {
					SoundController.Instance.PlayEffectIndependant (0.5f, currentVoiceName);
				}
				virtualSlotModel.ActorModel = inventoryStorage.Actors [previousModelIndex];	
				SlotPressed(inventoryListController.InventoryTypeToUse, virtualSlotModel);
		

			} else if (inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON && inventoryStorage.Weapons.Count != 0) {
				if (previousModelIndex == inventoryStorage.Weapons.Count) {
					previousModelIndex--;
				}
				virtualSlotModel.WeaponModel = inventoryStorage.Weapons [previousModelIndex];
				SlotPressed(inventoryListController.InventoryTypeToUse, virtualSlotModel);
			}

			GotchaView gotchaView = transform.root.GetComponentInChildren<GotchaView> ();
			if (gotchaView != null) {
				gotchaView.SetInvenPreviews ();	
			}
					
			// The response money arrives as a boxed double and is unboxed then truncated; for prev
			// 1000 and response 1250.0 the logged amount is 250. The second event logs the same
			// amount through the ranged set helper.
			StatisticsManager.Instance.LogEventWithParameters("raw_sell_" + type, new System.Collections.Generic.Dictionary<string, string>(){{"received_money", ((int)(double)response["money"] - prevMoney).ToString()}});
			StatisticsManager.Instance.LogEventWithParameters("sell_" + type, StatisticsInfoHelper.DictionaryFactory(StatisticsInfoHelper.GetRangedSet("received_money", (int)(double)response["money"] - prevMoney)));
		}

		/// <summary>
		/// Shared failure path for selling: close the overlay, then leave error display to the
		/// common handler.
		/// </summary>
		private void OnSellFailed(int errorCode, string errorMsg, Hashtable param) {
			GUIController.Instance.CloseEntityAllOverlayPanels();
			ErrorHandleUtil.HandleApiError(errorCode, errorMsg, param);
		}
		
		/// <summary>
		/// Unlike sell and equip, the key is sent as an int, so a non-numeric key throws
		/// FormatException from int.Parse before any request. Nothing is sent when storage is
		/// missing.
		/// </summary>
		public void Train(InventoryStorage.EquipType equipType, string inventoryKey){
			Hashtable parameters = new Hashtable();
			parameters.Add("item_type", ToApiString(equipType));
			parameters.Add("inven_key", int.Parse(inventoryKey));
			if(inventoryStorage != null){
				PopupUtil.ShowLoadingOverlayPopupTextKey ("Inventory.Training");
				tracedTrainInventorykey = inventoryKey;
				int prevMoney = ModelManager.Instance.UserDataStorage.Money;
				string prevType = parameters["item_type"] as string;
				ApiManager.Instance.CallApi("training", parameters, delegate(Hashtable datas) { OnTrainSucceed(datas, prevMoney, prevType); } , new ApiManager.OnFailed(OnTrainFailed));
			}
		}
		
		/// <summary>
		/// Looks up the trained item again by the traced key, makes it the preview, centers the
		/// list on it and opens the upgrade popup with OnRetrainButton as the retrain action; the
		/// tab is taken from the list, so anything other than ACTOR is handled as a weapon.
		/// </summary>
		private void OnTrainSucceed(Hashtable response, int prevMoney, string type){
			GUIController.Instance.CloseEntityAllOverlayPanels();
			if(inventoryStorage != null){
				if(inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR){
					ActorModel target = inventoryStorage.GetActorByKey(tracedTrainInventorykey);
					virtualSlotModel.ActorModel = target;
					inventoryPopupView.SetPreview(virtualSlotModel, null);
					inventoryListController.SetCenterForList(virtualSlotModel.ActorModel);
					
					GotchaPopupEntityMetaData gotchaMeta = new GotchaPopupEntityMetaData{
						Popup = GotchaPopupType.UPGRADE.ToString(),
						Slot = virtualSlotModel,
						SoundType = SoundType.LEVEL_UP_POPUP.ToString(),
						Retrain = OnRetrainButton				
					};
					
					GUIController.Instance.OpenEntityPopup(popupPath, gotchaMeta);
					
					// The previous-model reference is cleared only after OpenEntityPopup has been
					// called with the model.
					target.PrevActorModel = null;
					
				}else{
					WeaponModel target = inventoryStorage.GetWeaponByKey(tracedTrainInventorykey);
					virtualSlotModel.WeaponModel = target;
					inventoryPopupView.SetPreview(virtualSlotModel, null, true);
					inventoryListController.SetCenterForList(virtualSlotModel.WeaponModel);
					
					GotchaPopupEntityMetaData gotchaMeta = new GotchaPopupEntityMetaData{
						Popup = GotchaPopupType.UPGRADE.ToString(),
						Weapon = virtualSlotModel.WeaponModel,
						SoundType = SoundType.LEVEL_UP_POPUP.ToString(),
						Retrain = OnRetrainButton
					};
					
					GUIController.Instance.OpenEntityPopup(popupPath, gotchaMeta);
					target.PrevWeaponModel = null;
				}
				
			}					
			// Paid money is the money before minus the response value; for prev 500 and response
			// 300.0 the logged amount is 200.
			StatisticsManager.Instance.LogEventWithParameters("raw_train_" + type, new System.Collections.Generic.Dictionary<string, string>(){{"paid_money", (prevMoney - (int)(double)response["money"]).ToString()}});
			StatisticsManager.Instance.LogEventWithParameters("train_" + type, StatisticsInfoHelper.DictionaryFactory(StatisticsInfoHelper.GetRangedSet("paid_money", prevMoney - (int)(double)response["money"])));
		}
		
		private void OnTrainFailed(int errorCode, string errorMsg, Hashtable param) {
			GUIController.Instance.CloseEntityAllOverlayPanels();
			ErrorHandleUtil.HandleApiError(errorCode, errorMsg, param);
		}
		
		/// <summary>
		/// A null inventoryKey means unequip and skips the ownership check; otherwise a key the
		/// storage does not have shows an alert and sends nothing. The slot index is sent alongside
		/// the key.
		/// </summary>
		public void Equip(InventoryStorage.EquipType equipType, string inventoryKey, int slot){
			if(inventoryKey != null){			
				if(!inventoryStorage.HasItem(equipType, inventoryKey)){
					PopupUtil.ShowAlertPopupTextKey("Inventory.NoEquipPopup", delegate() {
					});
					return;
				}
			}
			
			Hashtable parameters = new Hashtable();
			parameters.Add("item_type", ToApiString(equipType));
			parameters.Add("inven_key", inventoryKey);
			parameters.Add("slot", slot);
			if (equipType == InventoryStorage.EquipType.Actor) {
				ActorModel target = inventoryStorage.GetActorByKey(inventoryKey);
				if(target!=null){	
					// For actors the quote sound is played after a successful equip; weapons or
					// unknown keys play an empty name.
					currentVoiceName = target.quoteSoundName;
				}else{
					currentVoiceName = string.Empty;
				}
			} else {
				currentVoiceName = string.Empty;
			}
			PopupUtil.ShowLoadingOverlayPopupTextKey ("Inventory.EquipLoading");
			ApiManager.Instance.CallApi("equip", parameters, new ApiManager.OnResponse(OnEquipSucceed), new ApiManager.OnFailed(OnEquipFailed));
		}
		
		/// <summary>
		/// After equipping, the popup finishes through the base OnOkayPressed.
		/// </summary>
		private void OnEquipSucceed(Hashtable response){			
			GUIController.Instance.CloseEntityAllOverlayPanels();
			if (SoundController.Instance != null) {
				SoundController.Instance.PlayEffectIndependant (0.5f, currentVoiceName);
			}
			OnOkayPressed();
		}
		
		/// <summary>
		/// Re-running SlotPressed rebuilds the preview from the stored slot, dropping the selection
		/// the server rejected.
		/// </summary>
		private void OnEquipFailed(int errorCode, string errorMsg, Hashtable param) {
			GUIController.Instance.CloseEntityAllOverlayPanels();
			ErrorHandleUtil.HandleApiError(errorCode, errorMsg, param);
			SlotPressed(inventoryListController.InventoryTypeToUse);
		}

		
		//------------------------------------------------------------------------------------------
		
		private void OnInventoryChanged(){
			listOverlayPanelController.SortList();
			if(inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR){
				int actorIndex = (virtualSlotModel.ActorModel != null) ? inventoryStorage.GetModelCount(virtualSlotModel.ActorModel) : 0;
				inventoryListController.MakeList(InventoryItemType.ACTOR , actorIndex);
				inventoryListController.SetCenterForList(virtualSlotModel.ActorModel);
				inventoryPopupView.SetPreview(virtualSlotModel, null);
			}else if(inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON){
				int weaponIndex = (virtualSlotModel.WeaponModel != null) ? inventoryStorage.GetModelCount(virtualSlotModel.WeaponModel) : 0;
				inventoryListController.MakeList(InventoryItemType.WEAPON , weaponIndex);
				inventoryListController.SetCenterForList(virtualSlotModel.WeaponModel);
				inventoryPopupView.SetPreview(virtualSlotModel, null, true);
			}
		}
		
		/// <summary>
		/// Shows the tab's capacity and current count, for example MaxActor 50 with 12 actors;
		/// nothing changes if storage is null or the tab is neither type.
		/// </summary>
		private void SetMaxSize(){
			switch(inventoryListController.InventoryTypeToUse){
			case InventoryItemType.ACTOR:
				if(inventoryStorage!=null){
					inventoryPopupView.SetCountMax(inventoryStorage.MaxActor, inventoryStorage.Actors.Count);
				}
				break;
			case InventoryItemType.WEAPON:
				if(inventoryStorage!=null){
					inventoryPopupView.SetCountMax(inventoryStorage.MaxWeapon, inventoryStorage.Weapons.Count);
				}
				break;
			}
		}

		/// <summary>
		/// Recomputes equip mode and button states from virtualSlotModel against
		/// SlotList[curSlotNumber]; called after every selection change.
		/// </summary>
		private void Refresh(){

			if(curInventoryType == InventoryStorage.EquipType.Actor){
				bool equalToPresent = virtualSlotModel.ActorModel == inventoryStorage.SlotList[curSlotNumber].ActorModel;

				isUnequipMode = equalToPresent;
				// The actor already in slot 0 cannot be unequipped, so the button is disabled
				// there.
				if(isUnequipMode && curSlotNumber == 0){
					inventoryPopupView.SetEquipButtonEnabled(false);
					inventoryStorage.IsOnChange = false;
				
				
				}else{
					SlotModel captainSlot = inventoryStorage.GetSlotWithIndex(0, inventoryStorage.SlotList);
					SlotModel selectedSlot = inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList);
					SlotModel typicalSlot = ModelManager.Instance.InventoryStorage.SlotList[ModelManager.Instance.UserDataStorage.Typical_Slot];
					// An empty slot may not take the actor that is in slot 0 or in the user's
					// Typical_Slot; for example with slot 2 empty and the previewed actor equal to
					// slot 0's actor, equip is disabled and IsOnChange is false.
					if(!isUnequipMode && ((virtualSlotModel.ActorModel == captainSlot.ActorModel && selectedSlot.ActorModel == null) || (selectedSlot.ActorModel == null && virtualSlotModel.ActorModel == typicalSlot.ActorModel))){
						inventoryPopupView.SetEquipButtonEnabled(false);
						inventoryStorage.IsOnChange = false;
					}else{
						inventoryPopupView.SetEquipButtonEnabled(true);
						inventoryStorage.IsOnChange = !equalToPresent;
					}
				}
				inventoryPopupView.SetEquipMode(curInventoryType, isUnequipMode ? InventoryPopupView.EquipMode.Unequip : InventoryPopupView.EquipMode.Equip);
				
				inventoryPopupView.SetTrainButtonEnabled (true);
			
			}else if(curInventoryType == InventoryStorage.EquipType.Weapon){
				bool equalToPresent = virtualSlotModel.WeaponModel == inventoryStorage.SlotList[curSlotNumber].WeaponModel;

				isUnequipMode = equalToPresent;
				// Weapons have no slot-0 rule: the button is always enabled and toggles between
				// equip and unequip.
				inventoryPopupView.SetEquipButtonEnabled(true);
				inventoryPopupView.SetEquipMode(curInventoryType, isUnequipMode ? InventoryPopupView.EquipMode.Unequip : InventoryPopupView.EquipMode.Equip);
				inventoryStorage.IsOnChange = !equalToPresent;

				inventoryPopupView.SetTrainButtonEnabled (true);
			}


			// Sell is off when the previewed model is locked, and both sell and equip are off on
			// the weapon tab with no weapons.
			bool isWeaponSellable = true;
			if(IsCurrentLocked(curInventoryType)){
				isWeaponSellable = false;
			}
			if(inventoryStorage.Weapons.Count == 0 && inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON){
				isWeaponSellable = false;
				inventoryPopupView.SetEquipButtonEnabled(false);

			}
			inventoryPopupView.SetSellButtonEnabled(isWeaponSellable);
			
		}
		
		/// <summary>
		/// Checks the lock on the previewed model for curInventoryType; the argument does not
		/// affect the result.
		/// </summary>
		private bool IsCurrentLocked(InventoryStorage.EquipType equipType){		
			if(curInventoryType == InventoryStorage.EquipType.Actor){
				return inventoryStorage.IsLocked(virtualSlotModel.ActorModel);
			}else if(curInventoryType == InventoryStorage.EquipType.Weapon) {
				return inventoryStorage.IsLocked(virtualSlotModel.WeaponModel);
			}else{
				return false;
			}
		}


		/// <summary>
		/// Maps the equip type to the item_type value the server API expects; any other value
		/// yields null.
		/// </summary>
		public static string ToApiString(InventoryStorage.EquipType equipType){
			switch(equipType){
			case InventoryStorage.EquipType.Actor:
				return "character";
			case InventoryStorage.EquipType.Weapon:
				return "weapon";
			default:
				return null;
			}
		}
		
		/// <summary>
		/// Shows a max-level alert or the train popup priced in ruby whose OK calls Train; nothing
		/// opens when storage is missing or the key is not found in the tab's type.
		/// </summary>
		private void OpenTrainPopup(string inventoryKey){
			if(inventoryStorage != null){				
				if(inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR){
					ActorModel model = inventoryStorage.GetActorByKey(inventoryKey);
					if(model != null){
						if(model.IsMaxLevel){
							PopupUtil.ShowAlertPopupTextKey("Inventory.NotAbleTrainMaxLevel", delegate(){
							});
						}else{
							GUIController.Instance.OpenEntityPopup(trainPopupPath, new TrainPopupEntityMetaData{
								PriceType = "ruby",
								PriceValue = inventoryStorage.GetActorByKey(inventoryKey).Train_Price,
								OkayAction = delegate() {
									Train(InventoryStorage.EquipType.Actor, inventoryKey);
								}, 
								CancelAction = delegate() {
								},
								SoundType = SoundType.NORMAL_POPUP.ToString()
							});
						}					
					}
				}else if(inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON){
					WeaponModel model = inventoryStorage.GetWeaponByKey(inventoryKey);
					if(model != null){
						if(model.IsMaxLevel){
							PopupUtil.ShowAlertPopupTextKey("Inventory.NotAbleTrainMaxLevel", delegate(){
							});
						}else{
							GUIController.Instance.OpenEntityPopup(trainPopupPath, new TrainPopupEntityMetaData{
								PriceType = "ruby",
								PriceValue = inventoryStorage.GetWeaponByKey(inventoryKey).Train_Price,
								OkayAction = delegate() {
									Train(InventoryStorage.EquipType.Weapon, inventoryKey);
								}, 
								CancelAction = delegate() {
								},
								SoundType = SoundType.NORMAL_POPUP.ToString()
							});
						}
					}
				}
			}
		}


		/// <summary>
		/// Opens the info popup for the previewed actor, or for the previewed weapon when one is
		/// set on the weapon tab.
		/// </summary>
		public void OnCharacterPressed(GameObject sender){
			if(inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR){
				GotchaPopupEntityMetaData gotchaMeta = new GotchaPopupEntityMetaData{
					Popup = GotchaPopupType.INFO.ToString(),
					Slot = virtualSlotModel,
					SoundType = SoundType.NORMAL_POPUP.ToString()
				};
				
				GUIController.Instance.OpenEntityPopup(popupPath, gotchaMeta);
			}else{
				if(inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON && virtualSlotModel.WeaponModel != null){
				
					GotchaPopupEntityMetaData gotchaMeta = new GotchaPopupEntityMetaData{
						Popup = GotchaPopupType.INFO.ToString(),
						Weapon = virtualSlotModel.WeaponModel,
						SoundType = SoundType.NORMAL_POPUP.ToString()
					};
					
					GUIController.Instance.OpenEntityPopup(popupPath, gotchaMeta);
				}
			}
		}
		

		
		/// <summary>
		/// Resolves the slot at curSlotNumber and passes it to the two-argument overload; the PARTY
		/// type does nothing.
		/// </summary>
		private void SlotPressed(InventoryItemType type){
			if(type != InventoryItemType.PARTY){
				SlotModel targetSlotModel = inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList);

				Hashtable attributes;
				attributes = new Hashtable();
				attributes["slot"] = curSlotNumber;

				if (targetSlotModel.ActorModel != null) {
					attributes["char_rank"] = targetSlotModel.ActorModel.Rank;
					attributes["char_id"] = targetSlotModel.ActorModel.Id;
					attributes["char_level"] = targetSlotModel.ActorModel.Level;
				}
				
				if (targetSlotModel.WeaponModel != null) {
					attributes["weapon_rank"] = targetSlotModel.WeaponModel.Rank;
					attributes["weapon_id"] = targetSlotModel.WeaponModel.Id;
				}
				
				SlotPressed(type, targetSlotModel);
			}
		}
		
		/// <summary>
		/// Sets the tab and focus, builds the list at the slot's model position, then runs an actor
		/// pass and a weapon pass that choose what to center and copy into virtualSlotModel,
		/// previews it and calls Refresh.
		/// </summary>
		private void SlotPressed(InventoryItemType type, SlotModel targetSlotModel){
			bool isListCountZero = false;
			if(type == InventoryItemType.ACTOR){
				curInventoryType = InventoryStorage.EquipType.Actor;
				inventoryPopupView.SetFocusedSlot(curSlotNumber, InventoryStorage.EquipType.Actor);
				int actorIndex = (targetSlotModel.ActorModel != null) ? inventoryStorage.GetModelCount(targetSlotModel.ActorModel) : 0;
				inventoryListController.MakeList(InventoryItemType.ACTOR, actorIndex);
			} else if(type == InventoryItemType.WEAPON){
				curInventoryType = InventoryStorage.EquipType.Weapon;
				inventoryPopupView.SetFocusedSlot(curSlotNumber, InventoryStorage.EquipType.Weapon);
				int weaponIndex = (targetSlotModel.WeaponModel != null) ? inventoryStorage.GetModelCount(targetSlotModel.WeaponModel) : 0;
				inventoryListController.MakeList(InventoryItemType.WEAPON, weaponIndex);
			}
			
			SetMaxSize();
			
			if(listOverlayPanelController != null){
				listOverlayPanelController.SwitchDropdownList(curInventoryType);
			}
			
			if(inventoryStorage != null){
				// Actor pass: when the slot has an actor, the list centers on the slot's weapon or
				// actor for the tab and copies it.
				if(targetSlotModel.ActorModel != null){
					if(targetSlotModel.WeaponModel != null && type == InventoryItemType.WEAPON){
						inventoryListController.SetCenterForList(targetSlotModel.WeaponModel);
						virtualSlotModel.WeaponModel = targetSlotModel.WeaponModel;
					} else if(targetSlotModel.ActorModel != null && type == InventoryItemType.ACTOR) {
						inventoryListController.SetCenterForList(targetSlotModel.ActorModel);
						virtualSlotModel.ActorModel = targetSlotModel.ActorModel;
						virtualSlotModel.WeaponModel = targetSlotModel.WeaponModel;
					}
				}else if(targetSlotModel.ActorModel == null){
					// Empty slot on the actor tab: preview the first owned actor, keeping the
					// slot's weapon if any.
					if (type == InventoryItemType.ACTOR) {
						if (inventoryStorage.Actors.Count != 0) {
							inventoryListController.SetCenterForList (inventoryStorage.Actors [0]);
							virtualSlotModel.ActorModel = inventoryStorage.Actors [0];
							if(targetSlotModel.WeaponModel != null){
								virtualSlotModel.WeaponModel = targetSlotModel.WeaponModel;
							}
							isListCountZero = true;
						}
					} else if (type == InventoryItemType.WEAPON) {
						// Empty slot on the weapon tab: the weapon is previewed on the first owned
						// actor, or on none if there are no actors.
						SlotModel slotOwnedWeapon = inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList);
						if(slotOwnedWeapon.ActorModel != null){
							virtualSlotModel.ActorModel = slotOwnedWeapon.ActorModel;
						}
						else{
							virtualSlotModel.ActorModel = inventoryStorage.Actors.Count != 0 ? inventoryStorage.Actors[0] : null;
							isListCountZero = true;
							
						}
					}
				}
				
				// Weapon pass may override the actor pass. Example: weapon tab, slot with actor A
				// and no weapon, 3 weapons owned: the actor pass changes nothing, this pass
				// centers Weapons[0], previews it on A and sets isListCountZero.
				if(targetSlotModel.WeaponModel != null){
					if (type == InventoryItemType.WEAPON) {
						inventoryListController.SetCenterForList(targetSlotModel.WeaponModel);
						virtualSlotModel.ActorModel = inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList).ActorModel;
						virtualSlotModel.WeaponModel = targetSlotModel.WeaponModel;
					} else if (type == InventoryItemType.ACTOR) {
						inventoryListController.SetCenterForList(targetSlotModel.ActorModel);
						virtualSlotModel.ActorModel = targetSlotModel.ActorModel;
					}
				}else if(targetSlotModel.WeaponModel == null){
					if (type == InventoryItemType.WEAPON) {
						if (inventoryStorage.Weapons.Count != 0) {
							inventoryListController.SetCenterForList (inventoryStorage.Weapons [0]);
							virtualSlotModel.ActorModel = inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList).ActorModel;
							virtualSlotModel.WeaponModel = inventoryStorage.Weapons [0];
							isListCountZero = true;
						}
					} else {
						// On the actor tab an empty weapon slot clears any weapon left in the
						// preview.
						virtualSlotModel.WeaponModel = null;
					}
				}
				// When a fallback item was chosen, the preview is set without the weapon flag;
				// otherwise the flag follows the tab.
				if (isListCountZero) {
					inventoryPopupView.SetPreview(virtualSlotModel, null);
				} else {
					inventoryPopupView.SetPreview(virtualSlotModel, null, (type == InventoryItemType.WEAPON));
				}
			}
			
			Refresh();

		}
		
		/// <summary>
		/// Weapon picked in the list: the preview is redrawn against the real slot only if the
		/// weapon changed, but Refresh runs either way.
		/// </summary>
		public void OnListSelectedWeaponChanged(WeaponModel weaponModelToUse){
			if(virtualSlotModel.WeaponModel != weaponModelToUse){
				virtualSlotModel.WeaponModel = weaponModelToUse;
				inventoryPopupView.SetPreview(virtualSlotModel, inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList), true);
			}			
			Refresh();
		}

		public void OnListSelectedActorChanged(ActorModel actorModelToUse){
			if(virtualSlotModel.ActorModel != actorModelToUse){
				virtualSlotModel.ActorModel = actorModelToUse;
				// Keeps the slot's weapon on the newly picked actor when the preview has none, so
				// the preview shows the full loadout.
				if(virtualSlotModel.WeaponModel == null){
					SlotModel targetSlotModel = inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList);
					virtualSlotModel.WeaponModel = targetSlotModel.WeaponModel;
				}
				inventoryPopupView.SetPreview(virtualSlotModel, inventoryStorage.GetSlotWithIndex(curSlotNumber, inventoryStorage.SlotList));
			}
			Refresh();
		}
		
		/// <summary>
		/// The key is read from the previewed model for curInventoryType; in unequip mode a null
		/// key is sent to the current slot instead.
		/// </summary>
		public void OnEquipButtonPressed(GameObject sender){
			string key = null;
			if(curInventoryType == InventoryStorage.EquipType.Actor){
				key = virtualSlotModel.ActorModel.InventoryKey;
			}else{
				key = virtualSlotModel.WeaponModel.InventoryKey;
			}
			
			if(isUnequipMode){
				Equip(curInventoryType, null, curSlotNumber);
			}else{
				Equip(curInventoryType, key, curSlotNumber);
			}
		}
		
		/// <summary>
		/// Records the model's list position before selling so OnSellSucceed can select a
		/// neighbour; the key follows the list's tab while the sell type follows curInventoryType.
		/// </summary>
		public void OnSellButtonPressed(GameObject sender){
			string key = null;
			if(inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR){
				key = virtualSlotModel.ActorModel.InventoryKey;
				previousModelIndex = inventoryStorage.GetModelCount(virtualSlotModel.ActorModel);
			}else{
				key = virtualSlotModel.WeaponModel.InventoryKey;
				previousModelIndex = inventoryStorage.GetModelCount(virtualSlotModel.WeaponModel);
			}
			
			Sell(curInventoryType, key);
		}
		
		/// <summary>
		/// Training from this popup goes to the forge page: all popups close and the page opens
		/// with the model type and inventory key; nothing happens with no previewed model.
		/// </summary>
		public void OnTrainButtonPressed(){
			if(inventoryListController.InventoryTypeToUse == InventoryItemType.ACTOR){
				if(virtualSlotModel.ActorModel != null){
					GUIController.Instance.CloseEntityAllPopups();
					GUIController.Instance.OpenEntityPage("Page/Forge/ForgePanel",new EntityMetaData(){	{"selected_model_type","Actor"},
																						{"selected_model_inven_key",virtualSlotModel.ActorModel.InventoryKey}
												 });
				}
			}else if(inventoryListController.InventoryTypeToUse == InventoryItemType.WEAPON){
				if(virtualSlotModel.WeaponModel != null){
					GUIController.Instance.CloseEntityAllPopups();	
					GUIController.Instance.OpenEntityPage("Page/Forge/ForgePanel",new EntityMetaData(){	{"selected_model_type","Weapon"},
																						{"selected_model_inven_key",virtualSlotModel.WeaponModel.InventoryKey}
																					   });
				}
			}
		}
		
		/// <summary>
		/// Lists the options shared by the previewed actor and weapon; an option is dimmed with a
		/// message when the weapon's type is not the actor's preferred type and the actor lacks
		/// that option itself. The summary popup opens only when at least one option exists.
		/// </summary>
		public void OnSkillIconPressed(){
			if(virtualSlotModel.ActorModel != null){
				List<SummaryData> options = new List<SummaryData>();
				ActorModel selectedActorModel = virtualSlotModel.ActorModel;
				WeaponModel weaponModelToUse = virtualSlotModel.WeaponModel;
				OptionStorage optionStorage = ModelManager.Instance.OptionStorage;
				var availableOptionList = ModelManager.Instance.OptionStorage.IntersectOptionList(selectedActorModel, weaponModelToUse);
				foreach(var availableOption in availableOptionList){
					OptionInfo optionInfo = optionStorage.GetInfo(availableOption);
					var name = optionInfo.Name;
					var description = optionInfo.Description;
					var semitransparentMessage = string.Empty;
					bool shouldMakeSummarySemitransparent = false;
					if(weaponModelToUse != null){
						if(selectedActorModel.prefer != weaponModelToUse.type && !selectedActorModel.OptionList.Contains(availableOption)){
							semitransparentMessage = TextManager.Instance["Inventory.NotMainWeapon"];
							shouldMakeSummarySemitransparent = true;
						}
					}
					var summaryData = new SummaryData(SummaryIconType.CommonAtlas, optionInfo.IconBigSpriteName, name, description, semitransparentMessage);
					summaryData.SetSemitransparent(shouldMakeSummarySemitransparent);
					options.Add(summaryData);
				}
				if(options.Count > 0){
					GUIController.Instance.OpenEntityPopup("Popup/SummaryPopup/SummaryPopup", new SummaryPopupEntityMetaData(){
						SummaryItems = options, 
						HideAuraOnly = true,
						OpenOption = summaryOpenOption
					});	
				}
			}
		}

		/// <summary>
		/// Retrain action from the upgrade popup, reopening the train popup for the same traced
		/// key.
		/// </summary>
		public void OnRetrainButton() {
			if(inventoryStorage != null){
				OpenTrainPopup(tracedTrainInventorykey);
			}
		}

		/// <summary>
		/// After the lock list popup's OK, the list and the buttons are refreshed because lock
		/// state decides whether sell is enabled.
		/// </summary>
		public void OnLockPressed(){
			GUIController.Instance.OpenEntityPopup("Popup/ForgeSourceListPopup/ForgeLockListPopupPanel", new PopupEntityMetaData(){
				OkayAction = delegate(){
					inventoryListController.UiList.RefreshAll();
					Refresh();
			}});
		}
	}
}
