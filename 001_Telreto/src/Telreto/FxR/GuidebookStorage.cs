/*
 * Holds the guidebook (collection) data for characters and weapons, taken from the cached
 * "item_book" entry and keyed by id. Init registers OnApiGuideBookChanged, and RefreshStorage then
 * rebuilds the weapon and character dictionaries, skipping ids that LocalDataStorage has no info
 * for. The id lists are built lazily, sorted with Sorters.SortByLength, and reset on every
 * rebuild. GetInstantSlotModel and GetInstantWeaponModel build temporary display models under
 * guidebookParent from a stored entry. The SortBy methods are comparers over ids in these
 * dictionaries, and most of them fall back to SortByNumber on ties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using UnityEngine;

namespace Telreto.FxR
{
    public class GuidebookStorage : StorageBase
    {
        /// <summary>
        /// Raised only by ForceSort.
        /// </summary>
        public event System.Action GuidebookSort;

        /// <summary>
        /// One character entry from item_book. ToHashtable turns it into the table that
        /// ActorModel.Init receives in GetSlotModel.
        /// </summary>
        [Serializable]
        class DummyActorModel
        {
            [SerializeField]
            string id;

            [SerializeField]
            double speed;

            [SerializeField]
            double attack;

            [SerializeField]
            string rank;

            [SerializeField]
            ArrayList optionList = new ArrayList();

            [SerializeField]
            bool collected;

            [SerializeField]
            WeaponType prefer;

            public string Id
            {
                get { return id; }
                set
                {
                    id = value;

                    // RefreshStorage only creates an entry after GetActorInfo has returned
                    // non-null for the same id, so this lookup is expected to succeed.
                    Hashtable info = ModelManager.Instance.LocalDataStorage.GetActorInfo(id);

                    if (info.ContainsKey("Prefer"))
                    {
                        // WeaponType.None is passed as the fallback. Prefer stays at its default
                        // when the local info has no "Prefer" key.
                        prefer = EnumParser.Parse<WeaponType>(info["Prefer"] as string, WeaponType.None);
                    }
                }
            }
            public double Speed { get { return speed; } set { speed = value; } }
            public double Attack { get { return attack; } set { attack = value; } }
            public string Rank { get { return rank; } set { rank = value; } }
            public ArrayList OptionList { set { optionList = value; } }
            public bool Collected { get { return collected; } set { collected = value; } }
            public WeaponType Prefer { get { return prefer; } }

            /// <summary>
            /// Prefer is not included; it is only used for sorting.
            /// </summary>
            public Hashtable ToHashtable()
            {
                return new Hashtable()
                {
                    {"id", id},
                    {"speed", speed},
                    {"attack", attack},
                    {"rank", rank},
                    {"options", optionList},
                    {"collect", collected},
                };
            }
        }

        /// <summary>
        /// One weapon entry from item_book. Setting Id reads "Type" from the local weapon info,
        /// just as the actor entry reads "Prefer".
        /// </summary>
        [Serializable]
        class DummyWeaponModel
        {
            [SerializeField]
            string id;

            [SerializeField]
            double attack;

            [SerializeField]
            double cooltime;

            [SerializeField]
            string rank;

            [SerializeField]
            double critical;

            [SerializeField]
            ArrayList optionList = new ArrayList();

            [SerializeField]
            bool collected;

            [SerializeField]
            WeaponType type;

            public string Id
            {
                get { return id; }
                set
                {
                    id = value;

                    Hashtable info = ModelManager.Instance.LocalDataStorage.GetWeaponInfo(id);

                    if (info.ContainsKey("Type"))
                    {
                        type = EnumParser.Parse<WeaponType>(info["Type"] as string, WeaponType.None);
                    }
                }
            }
            public double Attack { get { return attack; } set { attack = value; } }
            public double Cooltime { get { return cooltime; } set { cooltime = value; } }
            public string Rank { get { return rank; } set { rank = value; } }
            /// <summary>
            /// Write-only: critical only reaches the outside through ToHashtable.
            /// </summary>
            public double Critical { set { critical = value; } }
            public ArrayList OptionList { set { optionList = value; } }
            public bool Collected { get { return collected; } set { collected = value; } }
            public WeaponType Type { get { return type; } }

            public Hashtable ToHashtable()
            {
                return new Hashtable()
                {
                    {"id", id},
                    {"cooltime", cooltime},
                    {"attack", attack},
                    {"rank", rank},
                    {"critical", critical},
                    {"options", optionList},
                    {"collect", collected},
                };
            }
        }

        /// <summary>
        /// Marked NonSerialized, so Unity does not store it and it starts at 0 each run.
        /// </summary>
        [NonSerialized]
        public int savedSortId;

        /// <summary>
        /// Maps an item_book id to its entry. Each "character" section in item_book replaces the
        /// whole dictionary.
        /// </summary>
        Dictionary<string, DummyActorModel> allHeroContainer = new Dictionary<string, DummyActorModel>();
        public int ActorCount { get { return allHeroContainer.Count; } }
        /// <summary>
        /// Counts with LINQ on every read, so the cost grows with the number of entries.
        /// </summary>
        public int CollectedActorCount { get { return allHeroContainer.Count(n => n.Value.Collected); } }
        public bool isExistActor(string id)
        {
            return allHeroContainer.ContainsKey(id);
        }

        /// <summary>
        /// A cached, sorted copy of the hero ids; null marks it as stale. Callers receive this same
        /// list instance, so sorting it in place with another comparer changes what later reads
        /// return until the next refresh.
        /// </summary>
        List<string> heroIdList = null;
        public List<string> heroIds
        {
            get
            {
                if (heroIdList == null)
                {
                    heroIdList = new List<string>();
                    foreach (string key in allHeroContainer.Keys)
                    {
                        heroIdList.Add(key);
                    }

                    // The default order comes from SortByLength, which SortByNumber also uses as
                    // the tie-breaker.
                    heroIdList.Sort(Sorters.SortByLength);
                }

                return heroIdList;
            }
        }

        Dictionary<string, DummyWeaponModel> allWeaponContainer = new Dictionary<string, DummyWeaponModel>();
        public int WeaponCount { get { return allWeaponContainer.Count; } }
        public int CollectedWeaponCount { get { return allWeaponContainer.Count(n => n.Value.Collected); } }

        // 무기 아이디 리스트
        List<string> weaponIdList = null;
        /// <summary>
        /// Works like heroIds, but over the weapon dictionary.
        /// </summary>
        public List<string> weaponIds
        {
            get
            {
                if (weaponIdList == null)
                {
                    weaponIdList = new List<string>();
                    foreach (string key in allWeaponContainer.Keys)
                    {
                        weaponIdList.Add(key);
                    }

                    weaponIdList.Sort(Sorters.SortByLength);
                }

                return weaponIdList;
            }
        }

        /// <summary>
        /// Parent for every temporary model that GetSlotModel and GetWeaponModel create.
        /// </summary>
        [SerializeField]
        private GameObject guidebookParent;

        /// <summary>
        /// 초기화
        /// </summary>
        public override void Init()
        {
            base.Init();

            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            cache.Register(OnApiGuideBookChanged, new string[] { "item_book" });

            Debug.Log("GuidebookStorage => Init)");
        }

        public void OnDestroy()
        {
            ApiManager am = ApiManager.Instance;
            if (am != null && am.Cache != null)
            {
                am.Cache.Unregister(OnApiGuideBookChanged);
            }
        }

        /// <summary>
        /// Rebuilds only when the changed set contains item_book.
        /// </summary>
        private void OnApiGuideBookChanged(Hashtable previous, Hashtable changed)
        {
            // update session
            RefreshStorage(changed.ContainsKey("item_book"));
        }

        private void RefreshStorage(bool isGuidebookChanged)
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;

            // 아이템 북정보가 바뀌면
            if (isGuidebookChanged)
            {
                // 무기 도감 업데이트
                Hashtable userItemBook = cache["item_book"] as Hashtable;
                // item_book must be a Hashtable. A section missing from it leaves that dictionary
                // and its id list untouched.
                if (userItemBook.ContainsKey("weapon"))
                {
                    allWeaponContainer.Clear();
                    // Dropping the cache makes the next weaponIds read rebuild and re-sort the
                    // list.
                    weaponIdList = null; // 다시 리스트 받도록 한다.

                    Hashtable infoList = userItemBook["weapon"] as Hashtable;
                    foreach (var key in infoList.Keys)
                    {
                        Hashtable outerTable = infoList[key] as Hashtable;

                        // local에서 해당 무기 정보를 가져온다.
                        string weapon_id = key as string;
                        Hashtable localInfo = ModelManager.Instance.LocalDataStorage.GetWeaponInfo(weapon_id);
                        // local에 무기 정보 데이터가 존재한다면
                        if (localInfo != null)
                        {
                            DummyWeaponModel newHashtable = new DummyWeaponModel();

                            newHashtable.Id = key as string;
                            // Attack is truncated to an int before being stored as a double, so
                            // 12.7 becomes 12. Cooltime passes through float, so 1.1 is stored as
                            // about 1.10000002.
                            newHashtable.Attack = (int)(double)outerTable["attack"];
                            newHashtable.Cooltime = (float)(double)outerTable["cooltime"];
                            newHashtable.Critical = (double)outerTable["critical"];
                            newHashtable.OptionList = outerTable["options"] as ArrayList;
                            newHashtable.Rank = outerTable["rank"] as string;
                            // Unboxing needs a real bool; any other type throws
                            // InvalidCastException.
                            newHashtable.Collected = (bool)outerTable["collect"];
                            // Add cannot hit a duplicate, because the dictionary was just cleared
                            // and Hashtable keys are unique.
                            allWeaponContainer.Add(key as string, newHashtable);
                        }
                    }
                }

                // 액터 도감 업데이트
                if (userItemBook.ContainsKey("character"))
                {
                    allHeroContainer.Clear();
                    // Dropping the cache makes the next heroIds read rebuild and re-sort the list.
                    heroIdList = null; // 다시 리스트 받도록 한다.

                    Hashtable infoList = userItemBook["character"] as Hashtable;
                    foreach (var key in infoList.Keys)
                    {
                        Hashtable outerTable = infoList[key] as Hashtable;

                        // local에서 해당 액터 정보를 가져온다.
                        string actor_id = key as string;
                        Hashtable localInfo = ModelManager.Instance.LocalDataStorage.GetActorInfo(actor_id);
                        // local에 액터 정보 데이터가 존재한다면
                        if (localInfo != null)
                        {
                            DummyActorModel newHashtable = new DummyActorModel();

                            newHashtable.Id = key as string;
                            newHashtable.Attack = (int)(double)outerTable["attack"];
                            // Speed also passes through float and loses precision the same way
                            // cooltime does.
                            newHashtable.Speed = (float)(double)outerTable["speed"];
                            newHashtable.OptionList = outerTable["options"] as ArrayList;
                            newHashtable.Rank = outerTable["rank"] as string;
                            newHashtable.Collected = (bool)outerTable["collect"];
                            allHeroContainer.Add(key as string, newHashtable);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 해당 id의 슬롯모델을 건네준다.
        /// </summary>
        /// <returns>The instant slot model.</returns>
        /// <param name="hero_id">Hero identifier.</param>
        public SlotModel GetInstantSlotModel(string hero_id)
        {
            // Runs ClearItem on guidebookParent before each build; GetInstantWeaponModel does the
            // same.
            ClearItem(guidebookParent.transform);
            return GetSlotModel(hero_id);
        }

        private SlotModel GetSlotModel(string hero_id)
        {
            // An unknown id returns null without creating any objects.
            if (allHeroContainer.ContainsKey(hero_id))
            {
                DummyActorModel guidebookItem = allHeroContainer[hero_id];

                // The slot object is named "TempSlotModel" and its actor child is named after the
                // hero id.
                GameObject slotGameObject = new GameObject("TempSlotModel");
                GameObject actorGameObject = new GameObject(hero_id);

                slotGameObject.transform.parent = guidebookParent.transform;
                actorGameObject.transform.parent = slotGameObject.transform;

                actorGameObject.AddComponent<ActorModel>();
                SlotModel slotModel = slotGameObject.AddComponent<SlotModel>();

                if (slotModel != null)
                {
                    slotModel.ActorModel = actorGameObject.GetComponent<ActorModel>();
                    // The actor is initialised from a fresh table built from the stored entry.
                    slotModel.ActorModel.Init(guidebookItem.ToHashtable());
                    return slotModel;
                }

                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 해당 id의 무기모델을 건네준다.
        /// </summary>
        /// <returns>The instant weapon model.</returns>
        /// <param name="weapon_id">Weapon identifier.</param>
        public WeaponModel GetInstantWeaponModel(string weapon_id)
        {
            ClearItem(guidebookParent.transform);
            return GetWeaponModel(weapon_id);
        }

        private WeaponModel GetWeaponModel(string weapon_id)
        {
            if (allWeaponContainer.ContainsKey(weapon_id))
            {
                DummyWeaponModel guidebookItem = allWeaponContainer[weapon_id];

                // The weapon object is named "TempWeaponModel" and sits directly under
                // guidebookParent.
                GameObject weaponGameObject = new GameObject("TempWeaponModel");
                weaponGameObject.transform.parent = guidebookParent.transform;

                WeaponModel weaponModel = weaponGameObject.AddComponent<WeaponModel>();
                if (weaponModel != null)
                {
                    weaponModel.Init(guidebookItem.ToHashtable());
                    return weaponModel;
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        public bool isCollected(string id)
        {
            // Characters are checked first, so an id present in both dictionaries reports the
            // character's flag. An unknown id reports false.
            if (allHeroContainer.ContainsKey(id))
            {
                DummyActorModel hero = allHeroContainer[id];
                return hero.Collected;
            }
            else if (allWeaponContainer.ContainsKey(id))
            {
                DummyWeaponModel weapon = allWeaponContainer[id];
                return weapon.Collected;
            }

            return false;
        }

        /// <summary>
        /// Returns typeof(ModelBase) when the id is in neither dictionary.
        /// </summary>
        public Type WhereIt(string id)
        {
            if (allHeroContainer.ContainsKey(id))
            {
                return typeof(ActorModel);
            }
            else if (allWeaponContainer.ContainsKey(id))
            {
                return typeof(WeaponModel);
            }

            return typeof(ModelBase);
        }

        public void ForceSort()
        {
            if (GuidebookSort != null) GuidebookSort();
        }

        /// <summary>
        /// Same lookup order as isCollected; an unknown id returns null.
        /// </summary>
        public string GetRank(string id)
        {
            if (allHeroContainer.ContainsKey(id))
            {
                return allHeroContainer[id].Rank;
            }
            else if (allWeaponContainer.ContainsKey(id))
            {
                return allWeaponContainer[id].Rank;
            }

            return null;
        }

        /// <summary>
        /// The shared tie-breaker, which gives the same order as the default heroIds and weaponIds
        /// lists.
        /// </summary>
        public int SortByNumber(string g1, string g2)
        {
            return Sorters.SortByLength(g1, g2);
        }

        /// <summary>
        /// Reverses RankCompare's order and falls back to SortByNumber on equal ranks. Both ids
        /// must be in allHeroContainer, or the indexer throws KeyNotFoundException.
        /// </summary>
        public int SortByActorRank(string g1, string g2)
        {
            if (Sorters.RankCompare(allHeroContainer[g1].Rank, allHeroContainer[g2].Rank) == 0)
            {
                return SortByNumber(g1, g2);
            }

            return Sorters.RankCompare(allHeroContainer[g1].Rank, allHeroContainer[g2].Rank) * -1;
        }
        public int SortByWeaponRank(string g1, string g2)
        {
            if (Sorters.RankCompare(allWeaponContainer[g1].Rank, allWeaponContainer[g2].Rank) == 0)
            {
                return SortByNumber(g1, g2);
            }

            return Sorters.RankCompare(allWeaponContainer[g1].Rank, allWeaponContainer[g2].Rank) * -1;
        }

        /// <summary>
        /// Sorts by attack, highest first: with g1 at 30 and g2 at 50 it returns 1, so g2 comes
        /// first. Equal attack falls back to SortByNumber.
        /// </summary>
        public int SortByActorAttack(string g1, string g2)
        {
            if ((double)allHeroContainer[g2].Attack - (double)allHeroContainer[g1].Attack == 0)
            {
                return SortByNumber(g1, g2);
            }
            else if ((double)allHeroContainer[g2].Attack > (double)allHeroContainer[g1].Attack)
            {
                return 1;
            }

            return -1;
        }

        public int SortByWeaponAttack(string g1, string g2)
        {
            if ((double)allWeaponContainer[g2].Attack - (double)allWeaponContainer[g1].Attack == 0)
            {
                return SortByNumber(g1, g2);
            }
            else if ((double)allWeaponContainer[g2].Attack > (double)allWeaponContainer[g1].Attack)
            {
                return 1;
            }

            return -1;
        }

        /// <summary>
        /// Compares the localised names from TextManager under "Hero.&lt;id&gt;.Name" with
        /// culture-sensitive String.Compare. Equal names get no tie-break.
        /// </summary>
        public int SortByActorName(string g1, string g2)
        {
            return String.Compare(
                TextManager.Instance["Hero." + allHeroContainer[g1].Id + ".Name"], 
                TextManager.Instance["Hero." + allHeroContainer[g2].Id + ".Name"]
            );
        }
        public int SortByWeaponName(string g1, string g2)
        {
            return String.Compare(
                TextManager.Instance["Weapon." + allWeaponContainer[g1].Id + ".Name"], 
                TextManager.Instance["Weapon." + allWeaponContainer[g2].Id + ".Name"]
            );
        }

        /// <summary>
        /// Sorts ascending by the enum's underlying value and returns the raw difference, so its
        /// size can exceed 1. Ties fall back to SortByNumber.
        /// </summary>
        public int SortByActorPrefer(string g1, string g2)
        {
            if (allHeroContainer[g1].Prefer - allHeroContainer[g2].Prefer == 0)
            {
                return SortByNumber(g1, g2);
            }

            return (int)(allHeroContainer[g1].Prefer - allHeroContainer[g2].Prefer);
        }
        public int SortByWeaponType(string g1, string g2)
        {
            if (allWeaponContainer[g1].Type - allWeaponContainer[g2].Type == 0)
            {
                return SortByNumber(g1, g2);
            }

            return (int)(allWeaponContainer[g1].Type - allWeaponContainer[g2].Type);
        }

        /// <summary>
        /// Sorts by speed, fastest first: with g1 at 2 and g2 at 3 it returns 1, so g2 comes first.
        /// </summary>
        public int SortByActorSpeed(string g1, string g2)
        {
            if ((double)allHeroContainer[g1].Speed - (double)allHeroContainer[g2].Speed == 0)
            {
                return SortByNumber(g1, g2);
            }
            else if ((double)allHeroContainer[g2].Speed > (double)allHeroContainer[g1].Speed)
            {
                return 1;
            }

            return -1;
        }

        /// <summary>
        /// Sorts weapons by cooltime, shortest first: with g1 at 1.5 and g2 at 0.8 it returns 1, so
        /// g2 comes first.
        /// </summary>
        public int SortByWeaponSpeed(string g1, string g2)
        {
            if ((double)allWeaponContainer[g1].Cooltime - (double)allWeaponContainer[g2].Cooltime == 0)
            {
                return SortByNumber(g1, g2);
            }
            else if ((double)allWeaponContainer[g1].Cooltime > (double)allWeaponContainer[g2].Cooltime)
            {
                return 1;
            }

            return -1;
        }
    }
}
