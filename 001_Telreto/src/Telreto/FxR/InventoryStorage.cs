/*
 * Keeps the player's actors, weapons, trophies and formation slots as Unity components rebuilt
 * from the API memory cache, along with per-user lists of locked inventory keys. Init subscribes
 * OnApiDataChanged to the inventory, slot and size keys. Each refresh rebuilds every section the
 * cache holds in the order actors, weapons, trophies, slots, sizes, so slots resolve their actor
 * and weapon against the freshly built lists, and then raises InventoryChanged. Lock lists are
 * filled by LoadLockedItemList from local prefs plus the server's stored JSON, written back by
 * StoreLockedItemList, and read through the IsLocked family. OnDestroy removes the cache
 * subscription.
 */
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.GUI;
using Telreto.FxR.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
    public class InventoryStorage : StorageBase
    {
        /// <summary>
        /// Selects the collection HasItem and IsLocked(EquipType, string) search; it names only
        /// actors and weapons, so trophies are checked through IsLocked(IngredientModel).
        /// </summary>
        public enum EquipType
        {
            Weapon = 0,
            Actor
        }

        private readonly List<SlotModel> slotList = new List<SlotModel>();

        private List<WeaponModel> weapons = new List<WeaponModel>();
        private List<ActorModel> actors = new List<ActorModel>();
        private List<TrophyModel> trophys = new List<TrophyModel>();
        
        /// <summary>
        /// Snapshots of each actor's level, speed and attack, taken just before a rebuild and keyed
        /// by inventory key, so the new model with the same key can receive its earlier stats
        /// through SetPrevious.
        /// </summary>
        private Dictionary<string, TemporalActorInfo> tempActors = new Dictionary<string, TemporalActorInfo>();
        /// <summary>
        /// Same snapshot for weapons, holding level, cooltime and attack.
        /// </summary>
        private Dictionary<string, TemporalWeaponInfo> tempWeapons = new Dictionary<string, TemporalWeaponInfo>();

        /// <summary>
        /// Key under which the lock lists are saved and loaded by the load_user_data and
        /// store_user_data calls.
        /// </summary>
        private const string INVENTORY_LOCK_STORE_KEY = "INVENTORY_LOCK_LIST";

        /// <summary>
        /// Capacity defaults that stay in effect until the cache supplies the matching *_inven_size
        /// value.
        /// </summary>
        private int maxActor = 50;
        private int maxWeapon = 50;
        private int maxTrophy = 50;
        
        /// <summary>
        /// Parent objects under which the rebuilt model GameObjects are created; OnApiDataChanged
        /// reads each one's transform, so all four must be assigned.
        /// </summary>
        [SerializeField]
        private GameObject actorParent;
        
        [SerializeField]
        private GameObject weaponParent;
        
        [SerializeField]
        private GameObject slotParent;
        
        [SerializeField]
        private GameObject trophyParent;
        
        [NonSerialized]
        public bool IsOnChange = false;
        
        [NonSerialized]
        public int SavedSortId = 0;

        /// <summary>
        /// Locked inventory keys, one list per kind; every lock check is a linear IndexOf over
        /// these.
        /// </summary>
        private List<string> lockedActorInvenKeys = new List<string>();
        private List<string> lockedWeaponInvenKeys = new List<string>();
        private List<string> lockedTrophyInvenKeys = new List<string>();

        //slot
        public List<SlotModel> SlotList { get { return this.slotList; } }

        //weapon
        public List<WeaponModel> Weapons { get { return this.weapons; } }

        //actor
        public List<ActorModel> Actors { get { return this.actors; } }

        //trophy
        public List<TrophyModel> Trophys { get { return this.trophys.FindAll((TrophyModel tm) => { return tm.Count != 0; }); } }

        public int MaxActor{ get { return this.maxActor; } }
        public int MaxWeapon{ get { return this.maxWeapon; } }
        public int MaxTrophy{ get { return this.maxTrophy; } }

        /// <summary>
        /// These return the live lists, so edits made by a caller change the stored lock state
        /// directly.
        /// </summary>
        public List<string> LockedActorInvenKeys{ get { return this.lockedActorInvenKeys; } }
        public List<string> LockedWeaponInvenKeys{ get { return this.lockedWeaponInvenKeys; } }
        public List<string> LockedTrophyInvenKeys{ get { return this.lockedTrophyInvenKeys; } }

        /// <summary>
        /// Raised at the end of every cache refresh and by ForceInvoke.
        /// </summary>
        public event Action InventoryChanged;
        //編成したときのみのイベント　
        public event Action SlotChanged;
        
        public event Action LockChanged;

        /// <summary>
        /// base.Init runs first, then OnApiDataChanged is subscribed to the eight inventory, slot
        /// and size keys of the shared cache.
        /// </summary>
        public override void Init()
        {
            base.Init();
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            cache.Register(new MemoryKeyValueCache.DataChanged(this.OnApiDataChanged), 
                new string[]{ "character_inven", "weapon_inven", "trophy_inven", "trophy_collection", "slots", "character_inven_size", "weapon_inven_size", "trophy_inven_size"}
            );

            Debug.Log("InventoryStorage => Init)");
        }

        /// <summary>
        /// ApiManager and its cache are null-checked first, so if the manager is already gone when
        /// this object is destroyed, nothing is unregistered.
        /// </summary>
        public void OnDestroy()
        {
            ApiManager apiManager = ApiManager.Instance;
            if (apiManager != null && apiManager.Cache != null)
            {
                apiManager.Cache.Unregister(new MemoryKeyValueCache.DataChanged(this.OnApiDataChanged));
            }
        }

        /// <summary>
        /// Looks for the inventory key (not the Id) in the actor or weapon list; an enum value
        /// outside the two cases returns false.
        /// </summary>
        public bool HasItem(EquipType equipType, string inventoryKey){
            switch (equipType)  
            {
                case EquipType.Actor:
                    return this.HasActor(inventoryKey);
                case EquipType.Weapon:
                    return this.HasWeapon(inventoryKey);
                default:
                    return false;
            }
        }

        private bool HasActor(string inventoryKey){
            return this.GetActorByKey(inventoryKey) != null;
        }

        private bool HasWeapon(string inventoryKey){
            return this.GetWeaponByKey(inventoryKey) != null;
        }

        /// <summary>
        /// Matches on the model's Id rather than its inventory key, returning true if any owned
        /// entry has that Id.
        /// </summary>
        public bool ExistActor(string id){
            return this.actors.Exists(n => n.Id == id);
        }

        public bool ExistWeapon(string id){
            return this.weapons.Exists(n => n.Id == id);
        }

        /// <summary>
        /// Raises InventoryChanged without a cache refresh, so listeners redraw from the current
        /// lists.
        /// </summary>
        public void ForceInvoke(){
            if(this.InventoryChanged != null){
                this.InventoryChanged();
            }
        }

        /// <summary>
        /// An item counts as equipped if any slot's model of the requested kind carries the given
        /// inventory key.
        /// </summary>
        public bool IsEquipped(EquipType equipType, string inventoryKey){
            foreach( SlotModel slot in this.slotList){
                if(equipType == EquipType.Weapon && slot.WeaponModel != null && slot.WeaponModel.InventoryKey == inventoryKey){
                    return true;
                }else if(equipType == EquipType.Actor && slot.ActorModel != null && slot.ActorModel.InventoryKey == inventoryKey){
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows a loading popup, empties all three lock lists, then requests the JSON saved under
        /// INVENTORY_LOCK_STORE_KEY. The popup is closed before either callback runs.
        /// </summary>
        public void LoadLockedItemList(Action onLoadSucceed, Action onLoadFailed){
            PopupUtil.ShowLoadingPopupTextKey("KeyValueStorage.LoadUserMiscData");
            
            this.lockedActorInvenKeys.Clear();
            this.lockedWeaponInvenKeys.Clear();
            this.lockedTrophyInvenKeys.Clear();

            ApiManager.Instance.CallApi("load_user_data", 
                new Hashtable
                {
                    {"key", INVENTORY_LOCK_STORE_KEY}
                },
                delegate(Hashtable data)
                {
                    // A reply without user_misc_data still counts as success and leaves all three
                    // lists empty. When it is present, the actor and weapon lists are first
                    // refilled from local prefs, and the server's lists are then appended.
                    if(data != null && data.ContainsKey("user_misc_data"))
                    {
                        this.LoadLockedInventoryItem();
                        
                        string jsonText = data["user_misc_data"] as string;
                        // jsonDecode gives a Hashtable only for a JSON object; anything else is
                        // skipped. Each list key is optional: {"weapon_locked_list":["12"]} adds
                        // "12" to the weapons and leaves actors as read from prefs and trophies
                        // empty.
                        Hashtable jsonHashTable = MiniJSON.jsonDecode(jsonText) as Hashtable;
                        if(jsonHashTable != null)
                        {
                            if(jsonHashTable.ContainsKey("actor_locked_list"))
                            {
                                // Elements are added with as string, so an element that is not a
                                // string is stored as null.
                                foreach(var listItem in jsonHashTable["actor_locked_list"] as ArrayList)
                                {
                                    this.lockedActorInvenKeys.Add(listItem as string);
                                }
                            }
                        
                            if(jsonHashTable.ContainsKey("weapon_locked_list"))
                            {
                                foreach(var listItem in jsonHashTable["weapon_locked_list"] as ArrayList)
                                {
                                    this.lockedWeaponInvenKeys.Add(listItem as string);
                                }
                            }
                            
                            if(jsonHashTable.ContainsKey("trophy_locked_list"))
                            {
                                foreach(var listItem in jsonHashTable["trophy_locked_list"] as ArrayList)
                                {
                                    this.lockedTrophyInvenKeys.Add(listItem as string);
                                }
                            }
                        }
                    }
                    
                    GUIController.Instance.CloseEntityPopupExceptTooltip();
                    
                    if(onLoadSucceed != null){
                        onLoadSucceed();
                    }
                },
                delegate(int code, string message, Hashtable param)
                {
                    GUIController.Instance.CloseEntityPopupExceptTooltip();
                    
                    if(onLoadFailed != null){
                        onLoadFailed();
                    }
                }
            );
        }

        /// <summary>
        /// Replaces the in-memory lock lists with the given keys, encodes the non-empty ones as one
        /// JSON object and saves it under INVENTORY_LOCK_STORE_KEY. Memory is updated before the
        /// call is made. On failure only the overlay is closed, and onStoreSucceed runs only on
        /// success.
        /// </summary>
        public void StoreLockedItemList(List<string> actorKeys, List<string> weaponKeys, List<string> trophyKeys, Action onStoreSucceed){
            PopupUtil.ShowLoadingOverlayPopupTextKey("KeyValueStorage.StoreUserMiscData");
            
            this.lockedActorInvenKeys.Clear();
            this.lockedWeaponInvenKeys.Clear();
            this.lockedTrophyInvenKeys.Clear();

            if(actorKeys != null)
            {
                // The first key is always missing from the just-cleared list, so AddRange copies
                // the whole input at once and every later key is found already present. For
                // example ["3","7"] ends as ["3","7"], and repeats inside the input are kept.
                foreach(var key in actorKeys)
                {
                    if(!this.lockedActorInvenKeys.Contains(key))
                    {
                        this.lockedActorInvenKeys.AddRange(actorKeys);
                    }
                }
            }
            
            if(weaponKeys != null)
            {
                foreach(var key in weaponKeys)
                {
                    if(!this.lockedWeaponInvenKeys.Contains(key))
                    {
                        this.lockedWeaponInvenKeys.AddRange(weaponKeys);
                    }
                }
            }
            
            if(trophyKeys != null)
            {
                foreach(var key in trophyKeys)
                {
                    if(!this.lockedTrophyInvenKeys.Contains(key))
                    {
                        this.lockedTrophyInvenKeys.AddRange(trophyKeys);
                    }
                }
            }

            // Empty lists are left out of the object, and loading then treats them as absent;
            // locking only weapons stores just {"weapon_locked_list":[...]}.
            Hashtable jsonHashTable = new Hashtable();
            if(this.lockedActorInvenKeys.Count > 0)
                jsonHashTable.Add("actor_locked_list", new ArrayList(this.lockedActorInvenKeys));
            if(this.lockedWeaponInvenKeys.Count > 0)
                jsonHashTable.Add("weapon_locked_list", new ArrayList(this.lockedWeaponInvenKeys));
            if(this.lockedTrophyInvenKeys.Count > 0)
                jsonHashTable.Add("trophy_locked_list", new ArrayList(this.lockedTrophyInvenKeys));
            
            string jsonText = MiniJSON.jsonEncode(jsonHashTable);
            Debug.LogWarning(jsonText);

            ApiManager.Instance.CallApi("store_user_data", 
                new Hashtable{{"key", INVENTORY_LOCK_STORE_KEY}, {"user_misc_data", jsonText}},
                delegate(Hashtable data){
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    
                    if(onStoreSucceed != null){
                        onStoreSucceed();
                    }
                },
                delegate(int code, string message, Hashtable param){
                    GUIController.Instance.CloseEntityAllOverlayPanels();
                    
                }
            );
        }
        
        /// <summary>
        /// Refills the actor and weapon locks from the locked_*_inventory_keys string lists in
        /// local player prefs and empties the trophy locks. LoadLockedItemList calls this before
        /// appending the server's lists.
        /// </summary>
        private void LoadLockedInventoryItem(){
            //lock-----
            List<string> tempActorLocked = FxRPlayerPrefs.GetStringList("locked_actor_inventory_keys");
            this.lockedActorInvenKeys.Clear();
            this.lockedActorInvenKeys.AddRange(tempActorLocked);
            
            List<string> tempWeaponLocked = FxRPlayerPrefs.GetStringList("locked_weapon_inventory_keys");
            this.lockedWeaponInvenKeys.Clear();
            this.lockedWeaponInvenKeys.AddRange(tempWeaponLocked);
            
            this.lockedTrophyInvenKeys.Clear();
        }

        /// <summary>
        /// True when the actor's inventory key is in the locked actor list.
        /// </summary>
        public bool IsLockedActor(ActorModel actor){
            int indexOfLockedActor = this.lockedActorInvenKeys.IndexOf(actor.InventoryKey);
            if(indexOfLockedActor != -1){
                return true;
            }
            
            return false;
        }

        public bool IsLockedWeapon(WeaponModel weapon){
            int indexOfLockedWeapon = this.lockedWeaponInvenKeys.IndexOf(weapon.InventoryKey);
            if(indexOfLockedWeapon != -1){
                return true;
            }
            
            return false;
        }

        public bool IsLockedTrophy(TrophyModel trophy){
            int indexOfLockedTrophy = this.lockedTrophyInvenKeys.IndexOf(trophy.InventoryKey);
            if(indexOfLockedTrophy != -1){
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Dispatches on the runtime type; any other IngredientModel subtype counts as unlocked.
        /// </summary>
        public bool IsLocked(IngredientModel model)
        {
            if (model is ActorModel)
            {
                return this.IsLockedActor(model as ActorModel);
            }
            else if (model is WeaponModel)
            {
                return this.IsLockedWeapon(model as WeaponModel);
            }
            else if (model is TrophyModel)
            {
                return this.IsLockedTrophy(model as TrophyModel);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same lookup by raw inventory key. The local indexOfLockedActor also holds the weapon
        /// result, and undefined enum values give -1, meaning unlocked.
        /// </summary>
        public bool IsLocked(EquipType equipType, string inventoryKey)
        {
            int indexOfLockedActor = -1;
            switch (equipType)  
            {
                case EquipType.Actor:
                    indexOfLockedActor = this.lockedActorInvenKeys.IndexOf(inventoryKey);
                    break;
                case EquipType.Weapon:
                    indexOfLockedActor = this.lockedWeaponInvenKeys.IndexOf(inventoryKey);
                    break;
                default:

                    indexOfLockedActor = -1;
                    break;
            }

            return indexOfLockedActor != -1;
        }

        /// <summary>
        /// Neither argument is read: each section is rebuilt whenever its key exists in the cache,
        /// whichever keys actually changed. Slots are parsed after actors and weapons so they can
        /// link to the new models.
        /// </summary>
        private void OnApiDataChanged(Hashtable previous, Hashtable changed)
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            if (cache.ContainsKey("character_inven"))
            {
                // Old stats are captured before the old actors are cleared so they can be handed
                // to the new models. A repeated inventory key in the old list would make
                // Dictionary.Add throw.
                this.tempActors.Clear();
                
                foreach (ActorModel item in this.actors)
                {
                    this.tempActors.Add(item.InventoryKey, new TemporalActorInfo(item.Level, item.Speed, item.Attack));
                }

                // ClearItem runs on the parent before the new children are created under it.
                this.ClearItem(actorParent.transform);

                this.actors.Clear();
                
                Hashtable inventory = (cache["character_inven"] as Hashtable);
                if (inventory != null)
                {
                    foreach (DictionaryEntry entry in inventory)
                    {
                        Hashtable actorData = entry.Value as Hashtable;
                        string key = entry.Key as string;
                        if (actorData != null)
                        {
                            // Each entry becomes a GameObject named by its inventory key under
                            // actorParent, carrying an ActorModel; entries whose value is not a
                            // Hashtable are skipped.
                            GameObject go = new GameObject(entry.Key as string);
                            go.transform.parent = actorParent.transform;
                            ActorModel actor = go.AddComponent<ActorModel>();
                            if (actor != null)
                            {
                                actor.Init(actorData);
                                actor.InventoryKey = key;
                            }

                            // Only keys that existed before this refresh receive previous stats;
                            // newly added actors get none.
                            if (this.tempActors.ContainsKey(key)){
                                this.tempActors[key].SetPrevious(actor);
                            }

                            this.actors.Add(actor);
                        }
                    }
                    
                    // Sorting by key makes the list order independent of the Hashtable's
                    // enumeration order.
                    if(this.actors.Count != 0){
                        this.actors.Sort(new System.Comparison<ActorModel>(Sorters.InventorySorters.SortByKey));
                    }
                }
            }
            if (cache.ContainsKey("weapon_inven"))
            {
                // Mirrors the actor rebuild: snapshot the old weapons, clear, recreate under
                // weaponParent, pass earlier stats by key, then sort.
                this.tempWeapons.Clear();
                foreach (WeaponModel item in this.weapons)
                {
                    this.tempWeapons.Add(item.InventoryKey, new TemporalWeaponInfo(item.Level, item.Cooltime, item.Attack));
                }
                this.ClearItem(weaponParent.transform);

                this.weapons.Clear();

                Hashtable inventory = (cache["weapon_inven"] as Hashtable);
                if (inventory != null)
                {
                    foreach (DictionaryEntry entry in inventory)
                    {
                        Hashtable weaponData = entry.Value as Hashtable;
                        string key = entry.Key as string;
                        if (weaponData != null)
                        {
                            GameObject go = new GameObject(entry.Key as string);
                            go.transform.parent = weaponParent.transform;
                            WeaponModel model = go.AddComponent<WeaponModel>();
                            if (model != null)
                            {
                                model.Init(weaponData);
                                model.InventoryKey = key;
                            }

                            if (this.tempWeapons.ContainsKey(key)){
                                this.tempWeapons[key].SetPrevious(model);
                            }

                            this.weapons.Add(model);
                        }
                    }
                    if(this.weapons.Count != 0){
                        this.weapons.Sort(new System.Comparison<WeaponModel>(Sorters.InventorySorters.SortByKey));
                    }
                }
            }
            // Trophies are rebuilt without a stat snapshot and are not sorted, so their order
            // follows the Hashtable's enumeration. Here InventoryKey is set before Init.
            if (cache.ContainsKey("trophy_inven"))
            {
                this.trophys.Clear();
                this.ClearItem(trophyParent.transform);
                Hashtable inventory = (cache["trophy_inven"] as Hashtable);
                if (inventory != null)
                {
                    foreach (DictionaryEntry entry in inventory)
                    {
                        Hashtable trophyData = entry.Value as Hashtable;
                        string id = entry.Key as string;
                        if (trophyData != null)
                        {
                            GameObject go = new GameObject(entry.Key as string);
                            go.transform.parent = trophyParent.transform;
                            TrophyModel model = go.AddComponent<TrophyModel>();
                            if (model != null)
                            {
                                model.InventoryKey = id;
                                model.Init(trophyData);
                            }
                            this.trophys.Add(model);
                        }

                    }
                }
            }

            // Runs after the actor and weapon rebuild, so slot references point at the newly
            // created models.
            if (cache.ContainsKey("slots"))
            {
                this.ClearItem(slotParent.transform);
                this.slotList.Clear();
                ArrayList slots = cache["slots"] as ArrayList;
                if (slots != null)
                {
                    // count advances for every array element, including those that are not
                    // Hashtables, so each slot's GameObject name is its index in the server array.
                    // For [{..}, 5, {..}] the slots are named 0 and 2 but sit at list positions 0
                    // and 1.
                    int count = 0;
                    foreach (var item in slots)
                    {
                        var slots_item = item as Hashtable;
                        if (slots_item != null)
                        {
                            GameObject go = new GameObject(count.ToString());
                            go.transform.parent = slotParent.transform;
                            SlotModel slot = go.AddComponent<SlotModel>();
                            // A missing, non-string or unknown weapon key leaves the slot's
                            // WeaponModel unset instead of failing; the character key is handled
                            // the same way.
                            if (slots_item.ContainsKey("weapon"))
                            {
                                string weaponId = slots_item["weapon"] as string;
                                if (weaponId != null && this.HasWeapon(weaponId))
                                {
                                    slot.WeaponModel = this.GetWeaponByKey(weaponId);
                                }
                            }
                            if (slots_item.ContainsKey("character"))
                            {
                                string actorId = slots_item["character"] as string;
                                if (actorId != null && this.HasActor(actorId))
                                {
                                    slot.ActorModel = this.GetActorByKey(actorId);
                                }
                            }

                            this.slotList.Add(slot);
                            
                        }
                        count++;
                    }
                    // SlotChanged fires only when a slots array was parsed, not on inventory-only
                    // refreshes.
                    if (this.SlotChanged != null)
                    {
                        this.SlotChanged();
                    }
                }
            }

            // Values go through ToString before Convert.ToInt32, so any boxed number is accepted;
            // a cached 60 sets maxActor to 60.
            if(cache.ContainsKey("character_inven_size")){
                this.maxActor = Convert.ToInt32(cache["character_inven_size"].ToString());
            }
            if(cache.ContainsKey("weapon_inven_size")){
                this.maxWeapon = Convert.ToInt32(cache["weapon_inven_size"].ToString());
            }
            if(cache.ContainsKey("trophy_inven_size")){
                this.maxTrophy = Convert.ToInt32(cache["trophy_inven_size"].ToString());
            }

            // Fires after every refresh, even when none of the keys was present in the cache.
            if (this.InventoryChanged != null)
            {
                this.InventoryChanged();
            }
        }

        public SlotModel GetSlotWithIndex(int index)
        {
            return GetSlotWithIndex(index , this.SlotList);
        }

        /// <summary>
        /// Only the upper bound is checked: index 3 on a three-slot list returns null, and a null
        /// list also returns null.
        /// </summary>
        public SlotModel GetSlotWithIndex(int index, List<SlotModel> m)
        {
            if (m != null)
            {
                if (index < m.Count)
                {
                    return m[index];
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Formats the number and compares it as a string key, so 12 matches "12".
        /// </summary>
        public ActorModel GetActorByKey(int id)
        {
            return GetActorByKey(id.ToString());
        }

        public ActorModel GetActorByKey(string id)
        {

            for (int i = 0; i < this.actors.Count; i++)
            {
                if (this.actors[i].InventoryKey == id)
                {
                    return this.actors[i];
                }
            }

            return null;
        }

        public WeaponModel GetWeaponByKey(int id)
        {
            return GetWeaponByKey(id.ToString());
        }

        public WeaponModel GetWeaponByKey(string id)
        {

            for (int i = 0; i < this.weapons.Count; i++)
            {
                if (this.weapons[i].InventoryKey == id)
                {
                    return this.weapons[i];
                }
            }

            return null;
        }


        /// <summary>
        /// Returns the position in actors of the first entry with m's inventory key, or -1. Because
        /// actors is sorted by key after each refresh, this is the model's rank in that order.
        /// </summary>
        public int GetModelCount(ActorModel m)
        {
            for (int i = 0; i < this.actors.Count; i++)
            {
                if (m.InventoryKey == this.actors[i].InventoryKey)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Weapon counterpart: the position in the key-sorted weapons list, or -1.
        /// </summary>
        public int GetModelCount(WeaponModel m)
        {
            for (int i = 0; i < this.weapons.Count; i++)
            {
                if (m.InventoryKey == this.weapons[i].InventoryKey)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Looks up by trophy Id, not inventory key, and returns 0 when no trophy matches.
        /// </summary>
        public int GetTrophyCount(string trophyId)
        {
            TrophyModel model = this.trophys.Find(t => t.Id == trophyId);
            if (model != null)
            {
                return model.Count;
            }
            return 0;

        }

        /// <summary>
        /// Resets SelectedCount on every trophy, including those the Trophys property hides because
        /// their Count is 0.
        /// </summary>
        public void ResetTrophySelect()
        {
            foreach (var t in this.trophys)
            {
                t.SelectedCount = 0;
            }
        }

    }
}
