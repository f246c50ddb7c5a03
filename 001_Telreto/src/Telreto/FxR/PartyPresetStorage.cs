/*
 * Keeps a capped list of saved party presets, each held as a PartyPresetModel component on its own
 * GameObject under partyPresetParent, and mirrors the whole list to the server as one JSON string
 * under a single user-data key. Saving opens a text-field popup whose memo feeds the private
 * SaveCurrentParty, which copies every inventory slot's actor and weapon inventory keys into a new
 * preset, appends it and uploads the full list. Removal asks for confirmation, destroys the
 * preset's GameObject and uploads again. LoadPartyPresetList replaces the in-memory list from the
 * server and then drops presets that fail validation. Applying a preset may first move the
 * representative slot, then equips all slots in one request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;

namespace Telreto.FxR
{
    public class PartyPresetStorage : StorageBase
    {
        /// <summary>
        /// Both SavePartyPresetList and LoadPartyPresetList use this key, so loading under a
        /// different key would not find lists stored under this one.
        /// </summary>
        private const string PARTY_PRESET_PREF_KEY = "PARTY_PRESET_INFO";
        #region Fields
        /// <summary>
        /// Upper bound read by CanSaveMoreParty; serialized so it can be set per instance in the
        /// inspector.
        /// </summary>
        [SerializeField]
        private int partyPresetMaximum = 5;
        /// <summary>
        /// Parent transform for every created preset GameObject; while it is unset,
        /// CreatePresetModel returns null instead of a model.
        /// </summary>
        [SerializeField]
        private GameObject partyPresetParent;
        [SerializeField]
        private List<PartyPresetModel> partyPresetList = new List<PartyPresetModel>();
        #endregion

        public event Action OnPartyPresetChanged;

        #region Property
        public int PartyPresetMaximum { get { return partyPresetMaximum; } }

        /// <summary>
        /// False for a null list; otherwise true only while the count is below the maximum, e.g.
        /// with a maximum of 5, four presets give true and five give false.
        /// </summary>
        public bool CanSaveMoreParty
        {
            get
            {
                if(null == partyPresetList)
                    return false;

                if (PartyPresetMaximum > partyPresetList.Count)
                    return true;
                else
                    return false;
            }
        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// Out-of-range indexes, including negative ones, return null instead of throwing.
        /// </summary>
        public PartyPresetModel GetPresetModel(int index)
        {
            if (index >= 0 && index < partyPresetList.Count)
                return partyPresetList[index];
            return null;
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Only opens the memo popup; the preset is built and uploaded by the private overload when
        /// the popup's OK action passes back the typed memo, so cancelling saves nothing.
        /// </summary>
        public void SaveCurrentParty()
        {
            var popupEntity = new PopupEntityMetaData()
            {
                Title = TextManager.Instance["PartyPreset.SavePopup.Title"],
                Message = TextManager.Instance["PartyPreset.SavePopup.Description"],
                SubMessage = TextManager.Instance["PartyPreset.SavePopup.SubDescription"],
                Style = AlertPopupType.DOUBLE.ToString(),
                OkayActionTypeString = (partyMemo) =>
                {
                    SaveCurrentParty(partyMemo);
                }
            };
            GUIController.Instance.OpenEntityPopup("Popup/AlertTextFieldPopupPanel", popupEntity);
        }


        /// <summary>
        /// The cap is checked here, when the popup is confirmed, and a full list returns silently
        /// without any message.
        /// </summary>
        private void SaveCurrentParty(string partyMemo)
        {
            if(null == partyPresetList)
                partyPresetList = new List<PartyPresetModel>();

            if (!CanSaveMoreParty)
            {
                return;
            }

            var inventoryStorage = ModelManager.Instance.InventoryStorage;
            var counter = 0;
            // The new preset's index is the current count, so the fourth preset's GameObject is
            // named "3 PartyModel".
            var index = partyPresetList.Count;

            // Only the memo goes into the init data; the slot entries are appended after the model
            // has been created.
            var preferenceInfo = new Hashtable();
            preferenceInfo.Add("PartyMemo", partyMemo);

            var preset = CreatePresetModel(index, preferenceInfo);

            // One SlotInfo is added per inventory slot in slot order, with empty strings for a
            // null slot, actor or weapon, so entry positions keep matching slot positions; counter
            // is the index of the entry just added.
            foreach (var slotInfo in inventoryStorage.SlotList)
            {
                var actorInvenKey = string.Empty;
                var weaponInvenKey = string.Empty;
                if(null != slotInfo)
                {
                    actorInvenKey = (null != slotInfo.ActorModel) ? slotInfo.ActorModel.InventoryKey : string.Empty;
                    weaponInvenKey = (null != slotInfo.WeaponModel) ? slotInfo.WeaponModel.InventoryKey : string.Empty;
                }

                preset.SlotsList.Add(new PartyPresetModel.SlotInfo());
                preset.SlotsList[counter].ActorSlot = actorInvenKey;
                preset.SlotsList[counter].WeaponSlot = weaponInvenKey;

                ++counter;
            }

            // The preset stays in the local list whether or not the upload below succeeds, because
            // the upload's error callback only closes the overlay.
            partyPresetList.Add(preset);

            SavePartyPresetList(true); // Save to api
        }

        /// <summary>
        /// Indexes not below the count are ignored.
        /// </summary>
        public void LoadPartyPreset(int index)
        {
            if (partyPresetList.Count > index)
                LoadPartyPreset(partyPresetList[index]);
        }

        /// <summary>
        /// Validation runs first and may remove presets from the list. If the preset has no actor
        /// in the representative slot, the server moves the representative slot to slot 0, and
        /// equipping starts only after that call succeeds; on failure nothing is equipped.
        /// </summary>
        public void LoadPartyPreset(PartyPresetModel presetModel)
        {
            ValidatePartyPreset();
            int typicalIndex = ModelManager.Instance.UserDataStorage.Typical_Slot;
            //대표 슬롯 비워져 있는지 체크
            if (presetModel.SlotsList[typicalIndex].ActorSlot == null)
            {
                PopupUtil.ShowLoadingOverlayPopupTextKey("Main.TypicalSlot");
                //대표 슬롯을 I에 장착
                ApiManager.Instance.CallApi("represent_slot_change", new Hashtable(){{"slot_num", 0}},
                (Hashtable datas) =>
                {
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    CallEquipApi(presetModel);
                },
                (errorCode, errorMessage, param) =>
                {
                    ErrorHandleUtil.HandleApiError(errorCode, errorMessage, param);
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                });
            }
            else
            {
                CallEquipApi(presetModel);
            }
        }

        /// <summary>
        /// Builds "slots" as one two-entry array per preset slot, in slot order: a character entry
        /// and then a weapon entry, each carrying that slot's inventory key. For example, two slots
        /// give [[character A, weapon W], [character B, weapon ""]].
        /// </summary>
        private void CallEquipApi(PartyPresetModel presetModel)
        {
            ArrayList list = new ArrayList();

            PopupUtil.ShowLoadingOverlayPopupTextKey("PartyPreset.Applying");

            foreach (var slot in presetModel.SlotsList)
            {
                ArrayList slotList = new ArrayList();
                slotList.Add(new Hashtable()
				{
						{"item_type", "character"},
						{"inven_key", slot.ActorSlot}
				});
                slotList.Add(new Hashtable()
                {
					{"item_type", "weapon"},
					{"inven_key", slot.WeaponSlot}
				});

                list.Add(slotList);
            }
            Hashtable request = new Hashtable()
            {
                { "slots", list }
            };

            // Both outcomes close the loading overlay, and no local state is changed here.
            ApiManager.Instance.CallApi("equip_all", request,
		    (Hashtable data) =>
		    {
            	GUIController.Instance.CloseEntityAllOverlayPanels();
		    },
		    (errCode, errMsg, param) =>
		    {
                GUIController.Instance.CloseEntityAllOverlayPanels();
		        ErrorHandleUtil.HandleApiError(errCode, errMsg, param);
		    });
        }

        /// <summary>
        /// The index is looked up from the model reference and handed to the confirming overload.
        /// </summary>
        public void RemovePartyPreset(PartyPresetModel model)
        {
            var index = partyPresetList.IndexOf(model);
            RemovePartyPreset(index);
        }

        /// <summary>
        /// The index is captured when the popup opens and deletion happens only on OK; both buttons
        /// hide the aura on ActorWeaponPanel when that panel exists.
        /// </summary>
        public void RemovePartyPreset(int index)
        {
            var popupEntity = new PopupEntityMetaData()
            {
                Title = TextManager.Instance["PartyPreset.DeletePopup.Title"],
                Message = TextManager.Instance["PartyPreset.DeletePopup.Description"],
                Style = AlertPopupType.DOUBLE.ToString(),
                OkayAction = () =>
                {
                    RemovePreset(index);

                    //Aura remove
                    if(GUIController.Instance.ActorWeaponPanel != null)
		                GUIController.Instance.ActorWeaponPanel.SetAuraVisibility(false);
                },
                CancelAction = () =>
                {
                    if (GUIController.Instance.ActorWeaponPanel != null)
                        GUIController.Instance.ActorWeaponPanel.SetAuraVisibility(false);

                }
            };

            GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", popupEntity);
        }

        private void RemovePreset(int index)
        {
            // The GameObject is destroyed before RemoveAt because it is reached through the list
            // entry at this index.
            UnityEngine.GameObject.Destroy(partyPresetList[index].gameObject);
            partyPresetList.RemoveAt(index);

            // OnPartyPresetChanged is raised below and raised again when this upload succeeds, so
            // listeners can be notified twice for one removal.
            SavePartyPresetList(false);

            if (null != OnPartyPresetChanged)
                OnPartyPresetChanged();
        }

        private void RemoveAllPreset()
        {
            ClearPresetModels();

            SavePartyPresetList(false);

            if (null != OnPartyPresetChanged)
                OnPartyPresetChanged();
        }

        // Here is the party checker. Get the list of Actor and return the true of false.
        public bool CheckPartyExist( List<SlotModel> slotList )
        {
            var result = GetEqualParty(slotList);

            if (null == result)
                return false;

            return true;
        }

        /// <summary>
        /// Returns the first preset whose actor keys equal the given slots' actor keys position by
        /// position over the preset's own slot count; weapons are not compared. An empty slot
        /// compares as null, and a preset with no slots never matches because isEqualToPrev stays
        /// false.
        /// </summary>
        public PartyPresetModel GetEqualParty(List<SlotModel> slotList)
        {
            foreach (PartyPresetModel presetParty in partyPresetList)
            {
                var isEqualToPrev = false;
                for (int index = 0; index < presetParty.SlotsList.Count; index++)
                {
                    string actorInvenKey = null;
                    if (null != slotList[index].ActorModel)
                        actorInvenKey = slotList[index].ActorModel.InventoryKey;

                    if (presetParty.SlotsList[index].ActorSlot == actorInvenKey)
                        isEqualToPrev = true;
                    else
                    {
                        isEqualToPrev = false;
                        break;
                    }
                }

                if (isEqualToPrev == true)
                    return presetParty;
            }

            return null;
        }
        #endregion

        #region Private Methods
        private void SavePartyPresetList(bool isSaving)
        {
            // isSaving only chooses the overlay text; in both cases the whole current list is
            // uploaded, replacing what the server held.
            var jsonString = isSaving ? "PartyPreset.SavingPreset" : "PartyPreset.RemovingPreset";
            PopupUtil.ShowLoadingOverlayPopupTextKey(jsonString);
            
            // Each preset is turned into its preference form and the array is JSON-encoded into a
            // single string field of the request.
            ArrayList parties = new ArrayList();
            foreach (var preset in partyPresetList)
            {
                parties.Add(preset.GetPreferenceFormat());
            }
            var jsonObject = MiniJSON.jsonEncode(parties);

            var request = new Hashtable()
            {
                { "key", PARTY_PRESET_PREF_KEY },
                { "user_misc_data", jsonObject}
            };

            ApiManager.Instance.CallApi("store_user_data", request,
			(Hashtable data) =>
			{
                Telreto.FxR.GUI.GUIController.Instance.CloseEntityAllOverlayPanels();

                if (null != OnPartyPresetChanged)
                    OnPartyPresetChanged();
			},
			(code, message, param) =>
			{
                // A failed upload only closes the overlay; no error is shown and no event is
                // raised.
                Telreto.FxR.GUI.GUIController.Instance.CloseEntityAllOverlayPanels();
            });
        }

        /// <summary>
        /// A missing key, an empty string or JSON that is not an array leaves the list empty and
        /// still calls onLoadSucceed; onLoadFailed runs only when the API call itself fails.
        /// </summary>
        public void LoadPartyPresetList(Action onLoadSucceed, Action onLoadFailed)
        {
            PopupUtil.ShowLoadingPopupTextKey("KeyValueStorage.LoadUserMiscData");

            var request = new Hashtable()
            {
                { "key", PARTY_PRESET_PREF_KEY }
            };
        
            ApiManager.Instance.CallApi("load_user_data", request,
            (data) =>
            {
                // Existing preset GameObjects are destroyed first, so a reload replaces the list
                // instead of appending to it.
                ClearPresetModels();
                string jsonString;
                if (null != data && data.ContainsKey("user_misc_data"))
                {
                    jsonString = data["user_misc_data"] as string;
                    if (!string.IsNullOrEmpty(jsonString))
                    {
                        ArrayList dataJson = MiniJSON.jsonDecode(data["user_misc_data"] as string) as ArrayList;

                        if (null != dataJson)
                        {
                            foreach (Hashtable item in dataJson)
                            {
                                string partyMemo = item["PartyMemo"] as string;
                                ArrayList members = item["SlotList"] as ArrayList;

                                // Each stored hashtable is passed whole to the model's Init, and
                                // using the current count as the index numbers the GameObject
                                // names in load order.
                                var preset = CreatePresetModel(partyPresetList.Count, item);
                                partyPresetList.Add(preset);
                            }
                            // Invalid presets are filtered out only after all of them have been
                            // created.
                            ValidatePartyPreset();
                        }
                    }
                }

			    GUIController.Instance.CloseEntityPopupExceptTooltip();
                if (null != onLoadSucceed)
                    onLoadSucceed();
            },
            (code, message, param) =>
            {
			    GUIController.Instance.CloseEntityPopupExceptTooltip();
                if (null != onLoadFailed)
                    onLoadFailed();
            });
        }

        /// <summary>
        /// Rebuilds the list in place from a copy: every slot is re-checked first, and then only
        /// presets reporting IsValidParty are added back, in their original order.
        /// </summary>
        public void ValidatePartyPreset()
        {
            var tempSavedListClone = new List<PartyPresetModel>();
            tempSavedListClone.AddRange(partyPresetList);
            partyPresetList.Clear();

            foreach (var preset in tempSavedListClone)
            {
                foreach (var slot in preset.SlotsList)
                {
                    slot.CheckValidation();
                }

                if (preset.IsValidParty == true)
                {
                    partyPresetList.Add(preset);
                }
            }
        }

        private PartyPresetModel CreatePresetModel(int index, Hashtable info)
        {
            if (null != info && null != partyPresetParent)
            {
                // The model is initialised from the hashtable before being parented, and null is
                // returned when either the data or partyPresetParent is missing.
                var presetModel = new GameObject(index + " PartyModel").AddComponent<PartyPresetModel>();
                presetModel.Init(info);

                presetModel.transform.parent = partyPresetParent.transform;
                return presetModel;
            }
            return null;
        }

        /// <summary>
        /// Replaces a null list, then destroys every preset GameObject before clearing the
        /// references.
        /// </summary>
        private void ClearPresetModels()
        {
            if (null == partyPresetList)
                partyPresetList = new List<PartyPresetModel>();

            foreach (var model in partyPresetList)
            {
                GameObject.Destroy(model.gameObject);
            }
            partyPresetList.Clear();
        }

        #endregion
    }
}
