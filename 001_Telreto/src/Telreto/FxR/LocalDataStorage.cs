/*
 * Loads eight JSON text resources through ResourceManager, decodes them with MiniJSON and answers
 * lookups for actor, weapon, party, trophy, rank-up and level-up data. Init calls Reset, which
 * must run before any getter. The keyed files become Hashtables indexed by id. The two level-up
 * files are reduced to their "records" arrays and searched linearly by Rank and Level. Getters
 * mostly return null, 0 or false when a table is missing or a key is absent. Skin-name lookups
 * chain across the trophy, actor and weapon tables and fall back to the id itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR {
    /// <summary>
    /// Stores game static data.
    /// </summary>
    public class LocalDataStorage : StorageBase {
        // Actor
        [SerializeField]
        private string actorJsonName;
        /// <summary>
        /// Raw JSON text from the last Reset. It is only the input to decoding; the lookups here
        /// read the decoded table below.
        /// </summary>
        private string actorJson;
        /// <summary>
        /// Null when the resource did not decode to a JSON object, which every actor getter checks
        /// for first.
        /// </summary>
        private Hashtable actorHashTable;
        // Weapon
        [SerializeField]
        private string weaponJsonName;
        private string weaponJson;
        private Hashtable weaponHashTable;
        // Party
        [SerializeField]
        private string partyJsonName;
        private string partyJson;
        private Hashtable partyHashTable;
        // Trophy
        [SerializeField]
        private string trophyJsonName;
        private string trophyJson;
        private Hashtable trophyHashTable;
        // LevelUp-RankUp
        [SerializeField]
        private string rankUpCharacterJsonName;
        private string rankUpCharacterJson;
        private Hashtable rankUpCharacterHashTable;
        [SerializeField]
        private string rankUpWeaponJsonName;
        private string rankUpWeaponJson;
        private Hashtable rankUpWeaponHashTable;
        // LevelUp-Ingredient
        [SerializeField]
        private string levelUpIngredientJsonName;
        private string levelUpIngredientJson;
        /// <summary>
        /// Each element is one record from the file's "records" array. Only Reset fills it, and
        /// GetIngredient searches it linearly.
        /// </summary>
        private List<Hashtable> levelUpIngredients;
        // LevelUp-Require
        [SerializeField]
        private string levelUpRequireJsonName;
        private string levelUpRequireJson;
        /// <summary>
        /// Each element is one record from the file's "records" array, searched by GetRequire and
        /// GetMaxLevel.
        /// </summary>
        private List<Hashtable> levelUpRequires;
        
        public LocalDataStorage():base() {
        }

        /// <summary>
        /// Init This instance.
        /// </summary>
        public override void Init () {
            base.Init ();
            // Reset does all loading and parsing, and it is public, so the same load-and-parse can
            // be rerun after Init.
            Reset ();
            
            Debug.Log ("LocalDataStorage => Init)");
        }

        /// <summary>
        /// Parse.
        /// </summary>
        public void Reset() {
            // Every resource is loaded before any is decoded, with the same false argument passed
            // to ResourceManager for each of the eight files.
            actorJson = ResourceManager.Instance.LoadDataTextResource(actorJsonName, false);
            weaponJson = ResourceManager.Instance.LoadDataTextResource(weaponJsonName, false);
            partyJson = ResourceManager.Instance.LoadDataTextResource(partyJsonName, false);
            trophyJson = ResourceManager.Instance.LoadDataTextResource(trophyJsonName, false);
            
            rankUpCharacterJson = ResourceManager.Instance.LoadDataTextResource(rankUpCharacterJsonName, false);
            rankUpWeaponJson = ResourceManager.Instance.LoadDataTextResource(rankUpWeaponJsonName, false);
            
            levelUpIngredientJson = ResourceManager.Instance.LoadDataTextResource(levelUpIngredientJsonName, false);
            levelUpRequireJson = ResourceManager.Instance.LoadDataTextResource(levelUpRequireJsonName, false);

            // The "as Hashtable" cast turns any non-object JSON result into null, which the
            // getters treat as no data.
            actorHashTable = MiniJSON.jsonDecode(actorJson) as Hashtable;
            weaponHashTable = MiniJSON.jsonDecode(weaponJson) as Hashtable;
            partyHashTable = MiniJSON.jsonDecode(partyJson) as Hashtable;
            trophyHashTable = MiniJSON.jsonDecode(trophyJson) as Hashtable;
            
            rankUpCharacterHashTable = MiniJSON.jsonDecode(rankUpCharacterJson) as Hashtable;
            rankUpWeaponHashTable = MiniJSON.jsonDecode(rankUpWeaponJson) as Hashtable;
            
            // Unlike the keyed tables, the level-up lists are replaced only when decoding yields
            // an object. A failed decode keeps the list from the previous Reset, or leaves it null
            // on first load.
            Hashtable ingredientHashTable = MiniJSON.jsonDecode(levelUpIngredientJson) as Hashtable;
            if (ingredientHashTable != null) {
                // The decoded object must hold a "records" array, and ToArray(typeof(Hashtable))
                // requires every record in it to be a JSON object.
                ArrayList ingredientList = ingredientHashTable["records"] as ArrayList;
                levelUpIngredients = new List<Hashtable>(ingredientList.ToArray(typeof( Hashtable ) ) as Hashtable[]);
            } 
            
            Hashtable requireHashTable = MiniJSON.jsonDecode(levelUpRequireJson) as Hashtable;
            if (requireHashTable != null) {
                ArrayList requireList = requireHashTable["records"] as ArrayList;
                levelUpRequires = new List<Hashtable>(requireList.ToArray(typeof( Hashtable ) ) as Hashtable[]);
            } 
        }

        /// <summary>
        /// actorHashTable값가져오기.
        /// </summary>
        /// <returns>The actor info.</returns>
        /// <param name="id">Identifier.</param>
        public Hashtable GetActorInfo(string id)
        {
            if (actorHashTable == null)
            {
                return null;
            }

            // Hashtable.Contains throws on a null key, so id must be non-null here.
            // GetActorSkinName adds that guard before its own Contains.
            if (actorHashTable.Contains(id))
            {
                return actorHashTable[id] as Hashtable;
            }

            return null;
        }

        /// <summary>
        /// Gets the name of the actor skin.
        /// </summary>
        /// <returns>The actor skin name.</returns>
        /// <param name="id">actor id</param>
        public string GetActorSkinName(string id)
        {
            if (actorHashTable == null)
            {
                return null;
            }

            // This guard runs before Contains, which throws ArgumentNullException on a null key.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            if (actorHashTable.Contains(id))
            {
                Hashtable actorInfo = actorHashTable[id] as Hashtable;
                // The actor entry must be a JSON object. SkinName comes back only if it is a
                // string; any other type gives null.
                if(actorInfo.ContainsKey("SkinName")) {
                    return actorInfo["SkinName"] as string;
                }
                return null;
            }

            return null;
        }

        /// <summary>
        /// weaponHashTable값가져오기
        /// </summary>
        /// <returns>The weapon info.</returns>
        /// <param name="id">Identifier.</param>
        public Hashtable GetWeaponInfo(string id) {
            if (weaponHashTable == null) {
                return null;
            }

            if (weaponHashTable.Contains(id)) {
                return weaponHashTable[id] as Hashtable;
            }

            return null;
        }

        /// <summary>
        /// Gets the name of the weapon skin.
        /// </summary>
        /// <returns>The weapon skin name.</returns>
        /// <param name="id">Identifier.</param>
        public string GetWeaponSkinName(string id) {
            Hashtable weaponInfo = GetWeaponInfo(id);
            if(weaponInfo != null) {
                // Both keys must exist. KeyImage picks one of the four hand slots held in
                // SkinNameList.
                if(weaponInfo.ContainsKey("SkinNameList") && weaponInfo.ContainsKey("KeyImage")) {
                    // JSON numbers arrive as boxed doubles, so the value is unboxed as double and
                    // truncated: 2.0 becomes 2 and selects handR_out. Values outside 1..4, or a
                    // missing slot key, fall through to null.
                    int keyImage = (int)((double)weaponInfo["KeyImage"]);
                    Hashtable skinNameList = weaponInfo["SkinNameList"] as Hashtable;
                    if(skinNameList != null) {
                        if(keyImage == 1 && skinNameList.ContainsKey("handR_in")) {
                            return skinNameList["handR_in"] as string;
                        }
                        if(keyImage == 2 && skinNameList.ContainsKey("handR_out")) {
                            return skinNameList["handR_out"] as string;
                        }
                        if(keyImage == 3 && skinNameList.ContainsKey("handL_in")) {
                            return skinNameList["handL_in"] as string;
                        }
                        if(keyImage == 4 && skinNameList.ContainsKey("handL_out")) {
                            return skinNameList["handL_out"] as string;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the name of the skin by identifier.
        /// </summary>
        /// <returns>The skin by identifier name.</returns>
        /// <param name="id">Identifier.</param>
        public string GetSkinNameById(string id) {
            // Order matters: a trophy ResourceId wins over an actor SkinName, which wins over a
            // weapon skin. The lookups go through ModelManager.Instance.LocalDataStorage rather
            // than this instance.
            string skinName = ModelManager.Instance.LocalDataStorage.GetTrophySkinName(id);
            if(skinName != null) {
                return skinName;
            }
            skinName = ModelManager.Instance.LocalDataStorage.GetActorSkinName(id);
            if(skinName != null) {
                return skinName;
            }
            skinName = ModelManager.Instance.LocalDataStorage.GetWeaponSkinName(id);
            if(skinName != null) {
                return skinName;
            }
            // With no match anywhere the id itself is returned, so a non-null id always yields a
            // non-null name.
            return id;
        }
        

        /// <summary>
        /// partyHashTable의 bonus값가져오기
        /// </summary>
        /// <returns>The party bonus info.</returns>
        /// <param name="number">Number.</param>
        public ArrayList GetPartyBonusInfo(string number) {
            if (partyHashTable == null) {
                return null;
            }
            
            // Party entries are keyed by the number as a string, for example "3", and the value
            // must be a JSON array to come back non-null.
            if (partyHashTable.Contains(number)) {
                return partyHashTable[number] as ArrayList;
            }

            return null;
        }

        /// <summary>
        /// Gets the name of the trophy skin.
        /// </summary>
        /// <returns>The trophy skin name.</returns>
        /// <param name="id">Identifier.</param>
        public string GetTrophySkinName(string id) {
            if (trophyHashTable == null) {
                return null;
            }
            
            if (trophyHashTable.Contains(id)) {
                Hashtable trophyInfo = trophyHashTable[id] as Hashtable;
                // Trophy skin names come from the ResourceId field, not from SkinName.
                if(trophyInfo.ContainsKey("ResourceId")) {
                    return trophyInfo["ResourceId"] as string;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// trophyHashTable의 값 가져오기
        /// </summary>
        /// <returns>The trophy info.</returns>
        /// <param name="id">Identifier.</param>
        public Hashtable GetTrophyInfo(string id) {
            if (trophyHashTable == null) {
                return null;
            }
            
            if (trophyHashTable.Contains(id)) {
                return trophyHashTable[id] as Hashtable;
            }

            return null;
        }

        /// <summary>
        /// Gets the rank up character.
        /// </summary>
        /// <returns>The rank up character.</returns>
        public ArrayList GetRankUpCharacter() {
            if (rankUpCharacterHashTable == null) {
                return null;
            }

            // The stored ArrayList reference is returned, so changes a caller makes to it change
            // the data held in this table.
            if (rankUpCharacterHashTable.Contains("records")) {
                return rankUpCharacterHashTable["records"] as ArrayList;
            }
            return null;
        }

        /// <summary>
        /// Gets the rank up weapon.
        /// </summary>
        /// <returns>The rank up weapon.</returns>
        public ArrayList GetRankUpWeapon() {
            if (rankUpWeaponHashTable == null) {
                return null;
            }
            
            if (rankUpWeaponHashTable.Contains("records")) {
                return rankUpWeaponHashTable["records"] as ArrayList;
            }
            return null;
        }

        /// <summary>
        /// Gets the ingredient.
        /// </summary>
        /// <returns>The ingredient.</returns>
        /// <param name="rank">Rank.</param>
        /// <param name="level">Level.</param>
        Hashtable GetIngredient(string rank, int level) {
            // List.Find returns the first record whose Rank matches exactly (case-sensitive) and
            // whose truncated Level equals level, or null when none does. Reset must have set
            // levelUpIngredients first.
            return levelUpIngredients.Find( 
                delegate(Hashtable tmp) {
                    string curRank = tmp["Rank"] as string;
                    // Each record checked before the match must carry a numeric Level, because the
                    // double unbox fails on anything else.
                    int curLevel = (int)((double)tmp["Level"]);
                    if(curRank == rank && curLevel == level) {
                        return true;
                    }
                    return false;
                }
            );
        }

        /// <summary>
        /// Gets the ingredient value.
        /// </summary>
        /// <returns>The ingredient value.</returns>
        /// <param name="rank">Rank.</param>
        /// <param name="level">Level.</param>
        public int GetIngredientExp(string rank, int level) {
            Hashtable ingredientRecord = GetIngredient(rank, level);
            if(ingredientRecord != null) {
                if(ingredientRecord.ContainsKey("Exp")) {
                    // A missing record and a missing Exp both yield 0, so a 0 result cannot be
                    // told apart from an absent entry.
                    return (int)((double)ingredientRecord["Exp"]);
                }
            }
            return 0;
        }

        /// <summary>
        /// Gets the require.
        /// </summary>
        /// <returns>The require.</returns>
        Hashtable GetRequire (string rank, int level) {
            // Same first-match search as GetIngredient, but over the require records. The rank is
            // compared as given, with no case change.
            return levelUpRequires.Find(
                delegate(Hashtable tmp) {
                    string curRank = tmp["Rank"] as string;
                    int curLevel = (int)((double)tmp["Level"]);
                    if(curRank == rank && curLevel == level) {
                        return true;
                    }
                    return false;
                }
            );
        }

        /// <summary>
        /// 필요 경험치 가져오기
        /// </summary>
        /// <returns>The require value.</returns>
        /// <param name="rank">Rank.</param>
        /// <param name="level">Level.</param>
        public bool TryGetRequireExp (string rank, int level, out int requireExp) {
            Hashtable requireRecord = GetRequire(rank, level);
            if(requireRecord != null) {
                if(requireRecord.ContainsKey("Exp")) {
                    // When false is returned the out value is 0, so it is defined on both paths.
                    requireExp = (int)((double)requireRecord["Exp"]);
                    return true;
                }
            }
            
            requireExp = 0;
            return false;
        }

        /// <summary>
        /// 최대레벨 가져오기
        /// </summary>
        /// <returns>The max level.</returns>
        /// <param name="rank">Rank.</param>
        public int GetMaxLevel (string rank) {
            // The level cap is the first record for the rank whose Exp is 0 or less. Rank is
            // upper-cased first, so "b" matches Rank "B". Example: records (B, 39, Exp 1200) and
            // (B, 40, Exp 0) give 40.
            Hashtable maxLevelRecord = levelUpRequires.Find(
                delegate(Hashtable tmp) {
                    string curRank = tmp["Rank"] as string;
                    // Each record checked before the match needs a numeric Exp, not only the
                    // records of the requested rank.
                    int curExp = (int)((double)tmp["Exp"]);
                    if(curRank == rank.ToUpper() && curExp <= 0) {
                        return true;
                    }
                    return false;
                }
            );

            if(maxLevelRecord != null) {
                return (int)((double)maxLevelRecord["Level"]);
            }
            
            // No record with Exp 0 or less exists for this rank, so the miss is logged and 0 is
            // reported.
            Debug.Log("Can Not Find Max Level(rank:" + rank + ")");
            return 0;
        }

        /// <summary>
        /// 최대레벨
        /// </summary>
        /// <returns><c>true</c>, if max level was ised, <c>false</c> otherwise.</returns>
        /// <param name="rank">Rank.</param>
        /// <param name="level">Level.</param>
        public bool IsMaxLevel (string rank, int level) {
            int requireExp = 0;
            // A level counts as max only if its record exists and needs no further Exp; a missing
            // record gives false. Unlike GetMaxLevel, rank is not upper-cased here.
            if(TryGetRequireExp(rank, level, out requireExp)) {
                return requireExp <= 0;
            }

            return false;
        }

        /// <summary>
        /// Gets the require commission factor.
        /// </summary>
        /// <returns>The require commission factor.</returns>
        /// <param name="rank">Rank.</param>
        /// <param name="level">Level.</param>
        public double GetRequireCommissionFactor(string rank, int level) {
            Hashtable requireRecord = GetRequire(rank, level);
            if(requireRecord != null) {
                if(requireRecord.ContainsKey("CommissionFactor")) {
                    // The value is unboxed straight to double, so the decoder must deliver this
                    // field as a double for the cast to succeed.
                    return (double)requireRecord["CommissionFactor"];
                }
            }
            return 0.0;
        }
    }
}
