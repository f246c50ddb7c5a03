/*
 * Holds one saved party preset: a memo plus an ordered list of slots, each naming an actor and a
 * weapon by string key. Init fills the preset from a Hashtable using the keys PartyMemo and
 * SlotList, and GetPreferenceFormat writes the same keys back, so the two form a round trip. The
 * SlotInfo setters turn empty strings into null, so null is the one "empty slot" value that
 * IsValidParty, CheckValidation and the round trip rely on. CheckValidation clears any slot key
 * that the current InventoryStorage no longer holds.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Telreto.FxR;

[System.Serializable]
public class PartyPresetModel : ModelBase {

    [System.Serializable]
    public class SlotInfo {

        private string actorSlot;
        public string ActorSlot {
            get { return actorSlot; }
            set { 
                // Empty and null both store null, so callers only ever need to test for null.
                if (string.IsNullOrEmpty(value)) {
                    actorSlot = null;
                }
                else { 
                    actorSlot = value; 
                }
            }
        }

        private string weaponSlot;
        public string WeaponSlot {
            get { return weaponSlot; }
            set {
                if (string.IsNullOrEmpty(value)) {
                    weaponSlot = null;
                }
                else { 
                    weaponSlot = value; 
                }
            }
        }

        /// <summary>
        /// Clears keys for items the inventory no longer holds, checking actor and weapon
        /// separately, so one can survive while the other is cleared. When the model manager has no
        /// inventory storage, nothing is touched.
        /// </summary>
        public void CheckValidation() {
            InventoryStorage storage = ModelManager.Instance.InventoryStorage;
            if (storage == null) {
                return;
            }

            if (storage.HasItem(InventoryStorage.EquipType.Actor, actorSlot) == false) {
                ActorSlot = null;
            }

            if (storage.HasItem(InventoryStorage.EquipType.Weapon, weaponSlot) == false) {
                WeaponSlot = null;
            }
        }
    }


    [SerializeField]
    List<SlotInfo> slotsList;
    [SerializeField]
    string partyMemo;

    public PartyPresetModel() {
        this.partyMemo = string.Empty;
        this.slotsList = new List<SlotInfo>();
    }


    public List<SlotInfo> SlotsList {
        get { return this.slotsList; }
    }

    public string PartyMemo {
        get { return this.partyMemo; }
    }

    public bool IsValidParty {
        get {
            // Slot 0 must hold an actor. A preset whose first slot is empty is invalid even if
            // later slots are filled.
            if (this.SlotsList[0].ActorSlot == null) {
                return false;
            }


            // 슬롯에 장착된 캐릭터가 하나라도 있으면 활성상태
            bool answer = false;
            foreach (var slot in this.SlotsList) { 
                if (slot.ActorSlot != null) {
                    answer = true;
                }
            }

            return answer;
        }
    }



    public override void Init(System.Collections.Hashtable  info) {


        // 공략메모
        if (info.ContainsKey("PartyMemo")) {
            this.partyMemo = info["PartyMemo"] as string;
        }
        else {
            this.partyMemo = string.Empty;
        }



        // 슬롯정보
        if (info.ContainsKey("SlotList")) {
            // Entries are appended after any slots already present. slotCount starts at the
            // current count, so it indexes each new SlotInfo right after it is added. A missing
            // ActorSlot or WeaponSlot key reads as null through "as string".
            var slotsList = info["SlotList"] as ArrayList;
            var slotCount = this.slotsList.Count;

            foreach (Hashtable slot in slotsList) {
                var actorKey  = slot["ActorSlot"] as string;
                var weaponKey = slot["WeaponSlot"] as string;


                this.slotsList.Add(new SlotInfo());
                this.slotsList[slotCount].ActorSlot = actorKey;
                this.slotsList[slotCount].WeaponSlot = weaponKey;

                slotCount++;
            }
        }
    }




    public Hashtable GetPreferenceFormat() {

        var info = new Hashtable();
        var slotsList = new ArrayList();

        // 공략메모
        info.Add("PartyMemo", this.PartyMemo);


        // 슬롯정보
        foreach (var slot in this.SlotsList) { 
        
            // Empty slots are written as null values, which Init reads back as null, so an empty
            // slot survives the round trip.
            slotsList.Add(new Hashtable() {
                { "ActorSlot", slot.ActorSlot },
                { "WeaponSlot", slot.WeaponSlot }
            });
        }

        info.Add( "SlotList", slotsList );


        return info;
    }


    public override string ToString() {

        var answer = string.Empty;
        foreach (var slot in SlotsList) {
            // Null keys concatenate as empty text, so an empty slot still adds one entry to the
            // string.
            answer += "character : " + slot.ActorSlot + " , weapon : " + slot.WeaponSlot + " | ";
        }

        return answer;
    }
}
