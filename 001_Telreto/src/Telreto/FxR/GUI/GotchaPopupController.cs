/*
 * Runs the popup that shows a drawn or awarded hero, weapon or berserk/revival item, in result,
 * info, upgrade, rank-up or compose mode, and handles its buttons. Init reads a
 * GotchaPopupEntityMetaData and stores the hero, weapon, draw result, world award and callbacks it
 * carries in fields. One of four SetPopupType overloads then fills the view, and each builds the
 * matching info panel through SetInfoPanel and GotchaPopupInfoController. SetPopupButton picks the
 * visible buttons and title, and Logging sends analytics events. The button handlers run the
 * stored callbacks and close popups or return to the main page, and Sell posts an inventory_sell
 * call whose reply refreshes statistics and inventory previews.
 */
using UnityEngine;
using Telreto.FxR.Api;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Telreto.FxR.GUI
{
	public class GotchaPopupController : PopupController
	{
		[SerializeField]
		private string mainPath;
		[SerializeField]
		private string readyPopupPath;

		/// <summary>
		/// Kind of thing shown. Whichever metadata branch in Init runs last sets it, and Logging,
		/// Sell, OnSellButtonPressed and the item info panel read it.
		/// </summary>
		private GotchaType gotcha;
		/// <summary>
		/// Display mode. The SetPopupType overloads and SetInfoPanel read it, so Init must settle
		/// it before drawing.
		/// </summary>
		private GotchaPopupType popupType;

		/// <summary>
		/// Copied from metadata only in the Gotcha branch of Init, where the metadata constructor
		/// has already seeded "INFO". It names the analytics events and is passed back when a
		/// repeat draw is requested.
		/// </summary>
		string gotchaType;
		/// <summary>
		/// Any non-null value makes the main button close every popup instead of returning to the
		/// main page.
		/// </summary>
		string closeType;
		private Action<string> RequestGotcha;
		private Action ActionInWorld;
		/// <summary>
		/// Every button handler runs this first, and a successful sale runs it too.
		/// </summary>
		private Action nonherited_okAction;
		private Action Retrain;

		private GotchaPopupView gotchaPopupView;
		/// <summary>
		/// Draw result. Init handles it after the weapon and slot branches, so targetSlot and
		/// targetWeapon are already set when it is drawn and can supply the owned level.
		/// </summary>
		private GotchaModel targetGotcha;
		private WorldAwardModel targetWorld;
		private SlotModel targetSlot;
		private WeaponModel targetWeapon;

		private string voiceName;

		public override void Init(EntityMetaData metadata)
		{
			base.Init(metadata);

			gotchaPopupView = view as GotchaPopupView;
			
			GotchaPopupEntityMetaData metaData = metadata as GotchaPopupEntityMetaData;

			// Wrong metadata type: the error is logged and nothing is drawn, no buttons are set
			// and nothing is logged to statistics.
			if(metaData == null)
			{
				Debug.LogError("Error : Null EntityMetadata GotchaPopup");
				return;
			}

			popupType = EnumParser.Parse(metaData.Popup, popupType);

			// Ok Button Action
			if(metaData.OkayAction != null) this.nonherited_okAction = metaData.OkayAction;
			
			// Weapon and Slot may both be present. gotcha then ends as ACTOR, and both branches
			// draw if the mode matches.
			if(metaData.Weapon != null)
			{
				targetWeapon = metaData.Weapon;
				gotcha = GotchaType.WEAPON;
				// Weapon and Slot draw their own view only for GOTCHA, UPGRADE, RANK_UP and INFO;
				// GOTCHA_COMPOSE leaves the drawing to the Gotcha branch.
				if(popupType == GotchaPopupType.GOTCHA || popupType == GotchaPopupType.UPGRADE  || popupType == GotchaPopupType.RANK_UP || popupType == GotchaPopupType.INFO) 
				{
                    SetPopupType(targetWeapon);
				}
			}

			if (metaData.Slot != null)
			{
				targetSlot = metaData.Slot;
				gotcha = GotchaType.ACTOR;
				if(popupType == GotchaPopupType.GOTCHA || popupType == GotchaPopupType.UPGRADE  || popupType == GotchaPopupType.RANK_UP || popupType == GotchaPopupType.INFO) 
                {
                    SetPopupType(targetSlot);
				}
			}

			// A draw result takes priority over a world award. gotcha is overwritten with the
			// model's own type even if the Weapon or Slot branch set it above.
			if(metaData.Gotcha != null)
			{
				targetGotcha = metaData.Gotcha;
				gotcha = targetGotcha.GotchaType;
				
				gotchaType = metaData.GotchaType;
				closeType = metaData.CloseType;
				if(closeType != null)
				{
					gotchaPopupView.setCloseButtonLabel();
				}
				// RequestGotcha starts null, so this leaves exactly the metadata's callback on a
				// fresh controller.
				RequestGotcha += metaData.RequestGotcha;

                SetPopupType(targetGotcha, gotcha);
			}
			else if(metaData.World != null)
			{
				targetWorld = metaData.World;
				switch(targetWorld.Type)
				{
				case WorldAwardModel.AwardType.Character:
					gotcha = GotchaType.ACTOR;
					break;
				case WorldAwardModel.AwardType.Weapon:
					gotcha = GotchaType.WEAPON;
					break;
				case WorldAwardModel.AwardType.Berserk:
					gotcha = GotchaType.ITEM_BERSERK;
					break;
				case WorldAwardModel.AwardType.Revival:
					gotcha = GotchaType.ITEM_REVIVAL;
					break;
				}
				ActionInWorld += metaData.ActionInWorld;
				
                // World awards are always shown as INFO, whatever Popup said, so SetPopupButton
                // shows only the OK button.
                popupType = GotchaPopupType.INFO;

				SetPopupType(targetWorld, gotcha);
			}

			// A retrain callback is kept only in UPGRADE mode; in every other mode Retrain stays
			// null and the retrain button does nothing.
			if(popupType == GotchaPopupType.UPGRADE)
			{
				if (metaData.Retrain != null)
				{
					Retrain = metaData.Retrain;
				}
			}

			if (metaData.SuccessGrade != null)
			{
				gotchaPopupView.SetSuccess(metaData.SuccessGrade);
			}
			if(!string.IsNullOrEmpty(metaData.VocieName))
			{	
				SoundController.Instance.PlayEffectByName(metaData.VocieName);
			}
			
			// Buttons and logging come last, after every branch has settled popupType and gotcha.
			SetPopupButton(popupType);
			Logging(targetGotcha, popupType);
		}

        protected override void OnDestroy()
        {
			base.OnDestroy();
            RequestGotcha -= RequestGotcha;
            ActionInWorld -= ActionInWorld;
		}

		/// <summary>
		/// Shows exactly one of the OK and result buttons. GOTCHA and GOTCHA_COMPOSE get the result
		/// button; INFO, UPGRADE and RANK_UP get OK. Retrain stays off in every mode, and the title
		/// comes from a TextManager key for each mode.
		/// </summary>
		private void SetPopupButton(GotchaPopupType popuptype)
		{
			switch(popuptype)
			{
			case GotchaPopupType.GOTCHA : 
				
				gotchaPopupView.SetOKButtonEnable (false);
				gotchaPopupView.SetResultButtonEnable(true);
				gotchaPopupView.SetRetrainButtonEnable (false);
				gotchaPopupView.SetGotchaTitle(TextManager.Instance["Gotcha.GotchaTitle.Result"]);
				
				break;
				
			case GotchaPopupType.INFO : 
				
				gotchaPopupView.SetOKButtonEnable (true);
				gotchaPopupView.SetResultButtonEnable(false);
				gotchaPopupView.SetRetrainButtonEnable (false);
				gotchaPopupView.SetGotchaTitle(TextManager.Instance["Gotcha.GotchaTitle.Info"]);
				
				break;
				
			case GotchaPopupType.UPGRADE :
				
				gotchaPopupView.SetOKButtonEnable (true);
				gotchaPopupView.SetResultButtonEnable(false);
				gotchaPopupView.SetRetrainButtonEnable (false);
				gotchaPopupView.SetGotchaTitle(TextManager.Instance["Gotcha.GotchaTitle.Upgrade"]);
				
				break;
				
			case GotchaPopupType.GOTCHA_COMPOSE : 
				
				gotchaPopupView.SetOKButtonEnable (false);
				gotchaPopupView.SetResultButtonEnable(true);
				gotchaPopupView.SetRetrainButtonEnable (false);
				gotchaPopupView.SetGotchaTitle(TextManager.Instance["Gotcha.GotchaTitle.Result"]);
				
				break;
				
			case GotchaPopupType.RANK_UP : 
				
				gotchaPopupView.SetOKButtonEnable (true);
				gotchaPopupView.SetResultButtonEnable(false);
				gotchaPopupView.SetRetrainButtonEnable (false);
				gotchaPopupView.SetGotchaTitle(TextManager.Instance["Gotcha.GotchaTitle.RankUp"]);
				
				break;
			}
		}

		/// <summary>
		/// The parameter dictionary is filled only when a draw result exists, and an id is added
		/// only for heroes and weapons. For example, gotchaType "premium_gotcha" logs gotcha_result
		/// and premium_gotcha_result, while "gotcha" logs normal_gotcha_result. INFO logs
		/// open_gotcha_info with no parameters, and UPGRADE and RANK_UP log nothing.
		/// </summary>
		private void Logging(GotchaModel gotchaModel, GotchaPopupType popuptype)
		{
			Dictionary<string, string> dic = new Dictionary<string, string> ();
			if(gotchaModel != null)
			{
				dic.Add("type", gotcha.ToString().ToLower());
				dic.Add("rank", gotchaModel.GetRank ());
				switch(gotcha)
				{
					case GotchaType.ACTOR :
						dic.Add("id", gotchaModel.SlotModel.ActorModel.Id);
						break;
					
					case GotchaType.WEAPON :
						dic.Add("id", gotchaModel.WeaponModel.Id);
						break;
					default :
						break;
				}
				
			}
			switch(popuptype)
			{
				case GotchaPopupType.GOTCHA :
					
					StatisticsManager.Instance.LogEventWithParameters("gotcha_result", dic);

					if (gotchaType == "gotcha") {
						StatisticsManager.Instance.LogEventWithParameters ("normal_gotcha_result", dic);
					} else {
						StatisticsManager.Instance.LogEventWithParameters (gotchaType + "_result", dic);
					}
					
					break;
					
				case GotchaPopupType.INFO :
					
					StatisticsManager.Instance.LogEvent("open_gotcha_info");
					
					break;
					
				case GotchaPopupType.UPGRADE:
				case GotchaPopupType.RANK_UP:
					
					break;
					
				case GotchaPopupType.GOTCHA_COMPOSE:
					
					StatisticsManager.Instance.LogEventWithParameters("gotcha_result", dic);

					if (gotchaType == "gotcha") {
						StatisticsManager.Instance.LogEventWithParameters ("normal_gotcha_result", dic);
					} else {
						StatisticsManager.Instance.LogEventWithParameters (gotchaType + "_result", dic);
					}
					
					break;
			}
		}

		/// <summary>
		/// Shows an owned hero with its real level; used for GOTCHA, UPGRADE, RANK_UP and INFO.
		/// </summary>
		private void SetPopupType(SlotModel slotModel)
		{
			gotchaPopupView.SetDialogBoxEnable(false);
			SetInfoPanel(slotModel);

			gotchaPopupView.SetDialog(TextManager.Instance["Hero." + slotModel.Id + ".Quote"]);

			gotchaPopupView.SetActor(slotModel);

			gotchaPopupView.SetRibbon(slotModel.ActorModel.Rank);
			gotchaPopupView.SetName(TextManager.Instance["Hero." + slotModel.ActorModel.Id + ".Name"],
				                        slotModel.ActorModel.Rank,
				                        slotModel.ActorModel.Level);
			gotchaPopupView.SetType(TextManager.Instance["Gotcha.GotchaType.Actor"]);

			// The level-up effect needs a previous actor model and UPGRADE mode. The rank-up
			// effect shows only when no previous model exists and the mode is RANK_UP.
			if (slotModel.ActorModel.PrevActorModel != null) 
			{
				if (popupType == GotchaPopupType.UPGRADE) {
					gotchaPopupView.ShowLevelUp ();
				}
			} 
			else if (popupType == GotchaPopupType.RANK_UP)
			{
				gotchaPopupView.ShowRankUp ();
			}
		}

		/// <summary>
		/// Weapon counterpart of the hero overload. It builds the info panel first, so
		/// SetInfoPanel's UPGRADE check picks the upgrade layout, and it follows the same level-up
		/// and rank-up rule.
		/// </summary>
		private void SetPopupType(WeaponModel weaponModel)
		{
			gotchaPopupView.SetDialogBoxEnable(false);
			SetInfoPanel(weaponModel);

			gotchaPopupView.SetWeapon(weaponModel);

			gotchaPopupView.SetName(TextManager.Instance["Weapon." + weaponModel.Id + ".Name"], weaponModel.Rank, weaponModel.Level);
			gotchaPopupView.SetRibbon(weaponModel.Rank);
			gotchaPopupView.SetType(TextManager.Instance["Gotcha.GotchaType.Weapon"]);

			if (weaponModel.PrevWeaponModel != null) 
			{
				if (popupType == GotchaPopupType.UPGRADE) {
					gotchaPopupView.ShowLevelUp ();
				}
			} 
			else if (popupType == GotchaPopupType.RANK_UP)
			{
				gotchaPopupView.ShowRankUp ();
			}
		}

		/// <summary>
		/// The rank comes from gotchaModel.GetRank. The level comes from the owned targetSlot or
		/// targetWeapon, or is -1 when Init received none, for example a plain draw whose metadata
		/// has no Slot.
		/// </summary>
		private void SetPopupType(GotchaModel gotchaModel, GotchaType gotcha)
		{
			// Dialog 사용 여부
			gotchaPopupView.SetDialogBoxEnable(gotchaModel.isActor() && popupType == GotchaPopupType.GOTCHA);

			// Gotcha Actor 목소리 출력
			if(popupType == GotchaPopupType.GOTCHA && gotcha == GotchaType.ACTOR && SoundController.Instance != null)
			{
				SoundController.Instance.PlayEffectIndependant(0.5f, targetGotcha.SlotModel.ActorModel.quoteSoundName);
			}

			// Builds the info panel before the card fields. In GOTCHA_COMPOSE mode this also
			// schedules the preview popup.
			SetInfoPanel(targetGotcha, gotcha);

			// View
			switch(gotcha)
			{
				case GotchaType.ACTOR : 
					 
					gotchaPopupView.SetDialog(TextManager.Instance["Hero." + gotchaModel.SlotModel.ActorModel.Id + ".Quote"]);

					gotchaPopupView.SetActor(gotchaModel.SlotModel);
                    gotchaPopupView.SetName(TextManager.Instance["Hero." + gotchaModel.SlotModel.ActorModel.Id + ".Name"],
                                            gotchaModel.GetRank(), targetSlot != null ? targetSlot.ActorModel.Level : -1);
					gotchaPopupView.SetType(TextManager.Instance["Gotcha.GotchaType.Actor"]);
					break;
					
				case GotchaType.WEAPON : 
					
					gotchaPopupView.SetWeapon(gotchaModel.WeaponModel);
                    gotchaPopupView.SetName(TextManager.Instance["Weapon." + gotchaModel.WeaponModel.Id + ".Name"], 
                                            gotchaModel.GetRank(), targetWeapon != null ? targetWeapon.Level : -1);
					gotchaPopupView.SetType(TextManager.Instance["Gotcha.GotchaType.Weapon"]);
					break;
					
				case GotchaType.ITEM_BERSERK : 
					
					// The amount is appended to the item name; for example, an Amount of 3 gives
					// the berserk name followed by " x3".
					gotchaPopupView.SetItem(GotchaType.ITEM_BERSERK, gotchaModel.Amount);
					
					gotchaPopupView.SetName(TextManager.Instance["Items.berserk.Name"] + " x" + gotchaModel.Amount,
                                            gotchaModel.GetRank(), -1);
					gotchaPopupView.SetType(TextManager.Instance["Gotcha.GotchaType.Item"]);
					break;
					
				case GotchaType.ITEM_REVIVAL : 
					
					gotchaPopupView.SetItem(GotchaType.ITEM_REVIVAL, gotchaModel.Amount);
					gotchaPopupView.SetName(TextManager.Instance["Items.revival.Name"] + " x" + gotchaModel.Amount,
                                            gotchaModel.GetRank(), -1);
					gotchaPopupView.SetType(TextManager.Instance["Gotcha.GotchaType.Item"]);
					break;
			}

			// Ribbon
			gotchaPopupView.SetRibbon(gotchaModel.GetRank());
		}

		/// <summary>
		/// Rank comes from the award's own hero or weapon, or from GotchaModel.GetRankItem for
		/// items. Level is always -1, and the ribbon is set inside each case. The dialog box shows
		/// for any hero award.
		/// </summary>
		private void SetPopupType(WorldAwardModel worldModel, GotchaType gotcha)
		{
			// Dialog 사용 여부
			gotchaPopupView.SetDialogBoxEnable(worldModel.IsActor());

			// Gotcha Actor 목소리 출력
			if(popupType == GotchaPopupType.GOTCHA && gotcha == GotchaType.ACTOR && SoundController.Instance != null)
			{
				SoundController.Instance.PlayEffectIndependant(0.5f, targetWorld.Slot.ActorModel.quoteSoundName);
			}

			SetInfoPanel(worldModel, gotcha);

			// View
			switch(gotcha)
			{
				case GotchaType.ACTOR : 
					
					gotchaPopupView.SetDialog(TextManager.Instance["Hero." + worldModel.Slot.ActorModel.Id + ".Quote"]);
					
					gotchaPopupView.SetActor(worldModel.Slot);
					gotchaPopupView.SetName(TextManager.Instance["Hero." + worldModel.Slot.ActorModel.Id + ".Name"], worldModel.Slot.ActorModel.Rank, -1);
					gotchaPopupView.SetRibbon(worldModel.Slot.ActorModel.Rank);
					gotchaPopupView.SetType(TextManager.Instance["Gotcha.GotchaType.Actor"]);
					break;
					
				case GotchaType.WEAPON : 
					
					gotchaPopupView.SetWeapon(worldModel.Weapon);
					gotchaPopupView.SetName(TextManager.Instance["Weapon." + worldModel.Weapon.Id + ".Name"], worldModel.Weapon.Rank, -1);
					gotchaPopupView.SetRibbon(worldModel.Weapon.Rank);
					gotchaPopupView.SetType(TextManager.Instance["Gotcha.GotchaType.Weapon"]);
					break;
					
				case GotchaType.ITEM_BERSERK : 
					
					gotchaPopupView.SetItem(GotchaType.ITEM_BERSERK, worldModel.Amount);
					
					gotchaPopupView.SetName(TextManager.Instance["Ingame.FinalBerserker.Title"] + " x" + worldModel.Amount, GotchaModel.GetRankItem(GotchaType.ITEM_BERSERK), -1);
					
					gotchaPopupView.SetRibbon(GotchaModel.GetRankItem(GotchaType.ITEM_BERSERK));
					gotchaPopupView.SetType(TextManager.Instance["Gotcha.GotchaType.Item"]);
					break;
					
				case GotchaType.ITEM_REVIVAL : 
					
					gotchaPopupView.SetItem(GotchaType.ITEM_REVIVAL, worldModel.Amount);
					gotchaPopupView.SetName(TextManager.Instance["Ingame.Resurrection.Title"] + " x" + worldModel.Amount, GotchaModel.GetRankItem(GotchaType.ITEM_REVIVAL), -1);
					gotchaPopupView.SetRibbon(GotchaModel.GetRankItem(GotchaType.ITEM_REVIVAL));
					gotchaPopupView.SetType(TextManager.Instance["Gotcha.GotchaType.Item"]);
					break;
			}
		}

		/// <summary>
		/// MakeGotchaInfoPanel must come first, because the GotchaPopupInfoController setters act
		/// on the panel it has just created.
		/// </summary>
		private void SetInfoPanel(GotchaModel targetGotcha, GotchaType type)
		{
			GotchaPopupInfoController gotchaInfoController = transform.GetComponentInChildren<GotchaPopupInfoController>();
			gotchaInfoController.MakeGotchaInfoPanel(type);

			switch(type)
			{
				case GotchaType.ACTOR : 
					
					// Compose mode shows the owned hero from targetSlot in the upgrade layout with
					// no retrain callback, so Init must have received a Slot. It then opens the
					// preview panel with that same slot.
					if (popupType == GotchaPopupType.GOTCHA_COMPOSE) {
						gotchaInfoController.SetActorUpgrade(targetSlot.ActorModel, null);
						

						if (targetSlot.ActorModel.PrevActorModel != null) 
						{
							if (popupType == GotchaPopupType.UPGRADE) {
								gotchaPopupView.ShowLevelUp ();
							}
						} 
						else if (popupType == GotchaPopupType.RANK_UP)
						{
							gotchaPopupView.ShowRankUp ();
						}
						
						// Opened from a coroutine on the next frame, not during Init itself.
						// GotchaPreviewPanelController reads the slot key of this metadata.
						StartCoroutine(DoAfter1Frame(()=>{
							GUIController.Instance.OpenEntityPopup ("Popup/InfoPopup/PreviewPanel", new GotchaPopupEntityMetaData () {Slot = this.targetSlot});
						}));
					} else {
						// Outside compose mode, the panel shows the drawn hero's actor.
						gotchaInfoController.SetActor(targetGotcha.SlotModel.ActorModel);
					}
					break;
					
				case GotchaType.WEAPON : 
					
					if (popupType == GotchaPopupType.GOTCHA_COMPOSE) {
						gotchaInfoController.SetWeaponUpgrade (targetWeapon, null);
						
						if (targetWeapon.PrevWeaponModel != null) 
						{
							if (popupType == GotchaPopupType.UPGRADE) {
								gotchaPopupView.ShowLevelUp ();
							}	
						} 
						else if (popupType == GotchaPopupType.RANK_UP)
						{
							gotchaPopupView.ShowRankUp ();
						}
						
						// Same scheduling as the hero case, passing the owned weapon under the
						// weapon key.
						StartCoroutine(DoAfter1Frame(()=>{
							GUIController.Instance.OpenEntityPopup ("Popup/InfoPopup/PreviewPanel", new GotchaPopupEntityMetaData () {Weapon = this.targetWeapon});
						}));
					} else {
						gotchaInfoController.SetWeapon (targetGotcha.WeaponModel);
					}
					break;
					
				case GotchaType.ITEM_BERSERK : 
				case GotchaType.ITEM_REVIVAL : 
					
					
					// Item panels are picked by the gotcha field, which Init has set to the same
					// value as type.
					gotchaInfoController.SetItem(gotcha);
					break;
			}
		}

		/// <summary>
		/// World awards always use the plain layouts; there is no upgrade or compose handling here.
		/// </summary>
		private void SetInfoPanel(WorldAwardModel world, GotchaType type)
		{
			GotchaPopupInfoController gotchaInfoController = transform.GetComponentInChildren<GotchaPopupInfoController>();
			gotchaInfoController.MakeGotchaInfoPanel(type);

			switch(type)
			{
			case GotchaType.ACTOR : 
				
				gotchaInfoController.SetActor(world.Slot.ActorModel);
				
				break;
				
			case GotchaType.WEAPON :
				
				gotchaInfoController.SetWeapon(world.Weapon);
				
				break;
				
			case GotchaType.ITEM_BERSERK :
			case GotchaType.ITEM_REVIVAL :
				
				gotchaInfoController.SetItem(gotcha);
				
				break;
			}
		}

		/// <summary>
		/// Info panel for an owned hero. UPGRADE uses the upgrade layout with no retrain callback,
		/// and every other mode uses the plain actor layout. The panel is built from the gotcha
		/// field, which Init has set to ACTOR before this call.
		/// </summary>
		private void SetInfoPanel(SlotModel slot)
		{
			GotchaPopupInfoController gotchaInfoController = transform.GetComponentInChildren<GotchaPopupInfoController>();
			gotchaInfoController.MakeGotchaInfoPanel(gotcha);
		
			if(popupType == GotchaPopupType.UPGRADE) 
			{
				gotchaInfoController.SetActorUpgrade(slot.ActorModel, null);
				
			}
			else
			{
				gotchaInfoController.SetActor(slot.ActorModel);
			}
		}


		/// <summary>
		/// Weapon version of the owned-hero panel, using the same UPGRADE rule.
		/// </summary>
		private void SetInfoPanel(WeaponModel weapon)
		{
			GotchaPopupInfoController gotchaInfoController = transform.GetComponentInChildren<GotchaPopupInfoController>();
			gotchaInfoController.MakeGotchaInfoPanel(gotcha);
			
			if(popupType == GotchaPopupType.UPGRADE)
			{
				gotchaInfoController.SetWeaponUpgrade(weapon, null);
			}
			else
			{
				gotchaInfoController.SetWeapon(weapon);
			}
		}




		/// <summary>
		/// The base close runs first, then the OK callback, then the world callback.
		/// </summary>
		public void OnCloseButtonPressed(GameObject sender)
		{
			base.OnCloseButtonPressed();
			if(nonherited_okAction != null) nonherited_okAction();
			if(ActionInWorld != null)
			{
				ActionInWorld();
			}
		}

		/// <summary>
		/// If a close type was given, all popups close. Otherwise popups other than tooltips close,
		/// the bottom bar switches to the main menu and the mainPath page opens.
		/// </summary>
		public void OnMainButtonPressed(GameObject sender)
		{
			if(nonherited_okAction != null) nonherited_okAction();
			if (closeType != null) 
			{
				GUIController.Instance.CloseEntityAllPopups ();
			} 
			else 
			{
				GUIController.Instance.CloseEntityPopupExceptTooltip ();
				BottomBarView bottomBar = transform.root.GetComponentInChildren<BottomBarView>();
				bottomBar.ToMainMenu();
				GUIController.Instance.OpenEntityPage(mainPath, null);
			}
		}

		/// <summary>
		/// The popup closes before the request is made. For example, with zero tickets and
		/// gotchaType "ticket_gotcha" it requests "premium_gotcha"; otherwise it repeats the same
		/// type.
		/// </summary>
		public void OnReGotchaButtonPressed(GameObject sender)
		{
			if(nonherited_okAction != null) nonherited_okAction();
			GUIController.Instance.CloseEntityPopupExceptTooltip ();
			if(RequestGotcha != null)
			{
				if (ModelManager.Instance.UserDataStorage.GotchaTicket == 0 && gotchaType == "ticket_gotcha") 
				{
					RequestGotcha("premium_gotcha");
				} 
				else 
				{
					RequestGotcha(gotchaType);
				}
			}
		}


		/// <summary>
		/// Retrain is non-null only for UPGRADE popups that were given one.
		/// </summary>
		public void OnRetrainButtonPressed()
		{
			if(nonherited_okAction != null) nonherited_okAction();
			GUIController.Instance.CloseEntityPopupExceptTooltip ();
			if(Retrain != null)
			{
				Retrain();
			}
		}

		/// <summary>
		/// Only heroes and weapons can be sold. The inventory entry for targetGotcha.InvenID
		/// supplies the price and name shown in an OK/Cancel alert, and OK calls Sell. Items only
		/// get an informational alert, and nothing happens while InventoryStorage is null.
		/// </summary>
		public void OnSellButtonPressed(GameObject sender)
		{
			if(ModelManager.Instance.InventoryStorage != null)
			{
				if(gotcha == GotchaType.ACTOR)
				{
					var actor = ModelManager.Instance.InventoryStorage.GetActorByKey(targetGotcha.InvenID);
					PopupUtil.ShowAlertPopupOKCancel("Gotcha.SellActor", new string[] {actor.Price.ToString(), TextManager.Instance["Hero." + targetGotcha.SlotModel.ActorModel.Id + ".Name"]}, 
						() => 
						{
							Sell(InventoryStorage.EquipType.Actor, targetGotcha.InvenID.ToString());
						}, 
						() => 
						{
							// 취소 눌렀을 때
						});
				}
				else if(gotcha == GotchaType.WEAPON)
				{
					var weapon = ModelManager.Instance.InventoryStorage.GetWeaponByKey(targetGotcha.InvenID);
					PopupUtil.ShowAlertPopupOKCancel("Gotcha.SellWeapon", new string[] {weapon.Price.ToString(), TextManager.Instance["Weapon." + targetGotcha.WeaponModel.Id + ".Name"]}, 
						() => 
						{
							Sell(InventoryStorage.EquipType.Weapon, targetGotcha.InvenID.ToString());
						}, 
						() => 
						{
							// 취소 눌렀을 때
						});
				}
				else
				{
					PopupUtil.ShowAlertPopupTextKey("Gotcha.SellItem",
						() => 
						{
							// On Ok Pressed
						});
				}
			}
		}

		/// <summary>
		/// received_money is the balance in the reply minus the balance before the call; for
		/// example, 1500 - 1200 logs 300, both raw and as a StatisticsInfoHelper range. The money
		/// entry is unboxed as double, so the reply must hold it as a double or the cast throws.
		/// </summary>
		private void OnSellSucceed(Hashtable response, int prevMoney, string type)
		{
			if(nonherited_okAction != null) nonherited_okAction();

			StatisticsManager.Instance.LogEventWithParameters ("raw_sell_" + type,
				new Dictionary<string, string> {
					{ "received_money", ((int)(double)response ["money"] - prevMoney).ToString () }
				});
			StatisticsManager.Instance.LogEventWithParameters("sell_" + type, StatisticsInfoHelper.DictionaryFactory
				(new KeyValuePair<string, string>[] { StatisticsInfoHelper.GetRangedSet("received_money", (int)(double)response["money"]-prevMoney) }));
			GotchaView gotchaView = transform.root.GetComponentInChildren<GotchaView>();
			gotchaView.SetInvenPreviews();
			// Closes the loading overlay opened by Sell, then the popups.
			GUIController.Instance.CloseEntityAllOverlayPanels();
			GUIController.Instance.CloseEntityPopupExceptTooltip ();
			
		}
		
		/// <summary>
		/// Closes the loading overlay opened by Sell before handing the error to ErrorHandleUtil.
		/// </summary>
		private void OnSellFailed(int errorCode, string errorMsg, Hashtable param)
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			ErrorHandleUtil.HandleApiError(errorCode, errorMsg, param);
		}

		/// <summary>
		/// Items load the item shop info and then open readyPopupPath. Heroes and weapons open
		/// mainPath with inventory metadata for the given key and type.
		/// </summary>
		private void OpenPage(InventoryItemType type, string targetId)
		{
			InventoryEntityMetaData metaData = new InventoryEntityMetaData();
			metaData.InventoryKey = targetId;
			metaData.InventoryType = type.ToString();
			
			if(targetGotcha.isItem())
			{
				PageInfoUtil.LoadShopInfo ("item", () => {
					GUIController.Instance.OpenEntityPopup (readyPopupPath, null);
				});
			}
			else
			{
				GUIController.Instance.OpenEntityPopup (mainPath, metaData);
			}
		}

		/// <summary>
		/// Checks that the item exists and is not equipped; otherwise it shows an alert and stops.
		/// The balance is captured before the call so OnSellSucceed can compute the money received.
		/// item_type comes from ToApiString of the popup's gotcha field, not from equipType.
		/// </summary>
		public void Sell(InventoryStorage.EquipType equipType, string inventoryKey)
		{
			InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
			if(inventoryStorage.HasItem(equipType, inventoryKey) == false)
			{
                PopupUtil.ShowAlertPopupTextKey("Inventory.NoEquipPopup", 
                                                () =>
                                                {
                                                    // On Ok Pressed
                                                });
				return;
			}
			
			if(inventoryStorage.IsEquipped(equipType, inventoryKey) == true)
			{
                PopupUtil.ShowAlertPopupTextKey("Inventory.CannotSellEquippedItemPopup", 
                                                () =>
                                                {
                                                    // On Ok Pressed
                                                });
				return;
			}
			
			Hashtable sendData = new Hashtable();
			sendData.Add("item_type", ToApiString(gotcha));
			sendData.Add("inven_key", inventoryKey);
			
			int prevMoney = ModelManager.Instance.UserDataStorage.Money;
			 string prevType = sendData ["item_type"] as string;
			
			PopupUtil.ShowLoadingOverlayPopupTextKey("Inventory.SellLoading");
			ApiManager.Instance.CallApi("inventory_sell", sendData,
			                            (datas) => 
			                            {
			                            	OnSellSucceed(datas, prevMoney, prevType);
			                            },
			                            (errorCode, errorMsg, param) =>
			                            {
			                            	OnSellFailed(errorCode, errorMsg, param);
			                            });
		}
		
		/// <summary>
		/// Maps to the API's item_type strings. Items and any other type give null.
		/// </summary>
		public static string ToApiString(GotchaType equipType)
		{
			switch(equipType)
			{
				case GotchaType.ACTOR : return "character";
				case GotchaType.WEAPON : return "weapon";
				default : return null;
			}
		}

		/// <summary>
		/// Yielding a value Unity does not treat specially, such as 1f, resumes the coroutine on
		/// the next frame. The action therefore runs one frame later, not after one second.
		/// </summary>
		IEnumerator DoAfter1Frame (Action action)
		{
			yield return 1f;
			if(action != null) action();
		}
	}
}
