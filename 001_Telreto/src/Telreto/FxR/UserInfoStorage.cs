/*
 * Builds and indexes other users' profile models from server hashtables. AddUserInfoData creates a
 * UserInfoModel object under userInfoParent, with one SlotModel child per slot entry. Each slot
 * holds an actor model and a weapon model, or neither. The user model is then added to the list
 * and to the id table that the indexer and CheckUserInfo use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
    public class UserInfoStorage : StorageBase
    {
        public List<UserInfoModel> UsersInfo
        {
            get { return userInfoModels; }
        }

        /// <summary>
        /// Returns null instead of throwing for an id that was never added.
        /// </summary>
        public UserInfoModel this[string userId]
        {
            get
            {
                if (_usersInfoIndexTable.ContainsKey(userId))
                    return _usersInfoIndexTable[userId];

                return null;
            }
        }

        [SerializeField] GameObject userInfoParent;
        [SerializeField] List<UserInfoModel> userInfoModels = new List<UserInfoModel>();
        /// <summary>
        /// Only the first model added for an id is indexed. Later models for the same id still go
        /// into userInfoModels, but the indexer keeps returning the first.
        /// </summary>
        Dictionary<string, UserInfoModel> _usersInfoIndexTable = new Dictionary<string, UserInfoModel>();

        public void AddUserInfoData(Hashtable datas, string userId)
        {
            UserInfo userInfo = new UserInfo(datas, userId);
            var userInfoModel = new GameObject("GameFriendModel (" + userId + ")").AddComponent<UserInfoModel>();
            userInfoModel.transform.parent = userInfoParent.transform;
            userInfoModel.UserInfo = userInfo;

            // The data must hold slot_info as an ArrayList, and each entry must be a Hashtable. An
            // entry whose character value is not a Hashtable becomes an empty slot.
            ArrayList slotInfo = datas["slot_info"] as ArrayList;
            foreach (object item in slotInfo)
            {
                Hashtable characterCache = item as Hashtable;
                if (characterCache["character"] is Hashtable)
                {
                    GameObject actorGameObject = new GameObject("ActorModel");
                    ActorModel actorModel = actorGameObject.AddComponent<ActorModel>();
                    actorModel.Init(characterCache["character"] as Hashtable);
                    Hashtable weaponDatas = characterCache["weapon"] as Hashtable;

                    GameObject weaponGameObject = new GameObject("WeaponModel");
                    WeaponModel weaponModel = weaponGameObject.AddComponent<WeaponModel>();

                    // Without weapon data, the new weapon object is destroyed and the weapon from
                    // the empty-slot template is used instead. That weapon is detached first
                    // because destroying the template object also destroys its children.
                    if (null == weaponDatas)
                    {
                        UnityEngine.Object.DestroyImmediate(weaponModel.gameObject);

                        SlotModel emptySlotModel = ResourceManager.Instance.LoadEmptySlotHeroModel();
                        weaponModel = emptySlotModel.WeaponModel;
                        weaponModel.transform.parent = null;
                        UnityEngine.Object.DestroyImmediate(emptySlotModel.gameObject);
                    }
                    else
                    {
                        weaponModel.Init(weaponDatas);
                    }

                    GameObject slotGameObject = new GameObject("SlotModel");
                    slotGameObject.transform.parent = userInfoModel.transform;

                    SlotModel slotModel = slotGameObject.AddComponent<SlotModel>();
                    slotModel.ActorModel = actorModel;
                    // The actor and weapon are reparented under the slot, so they sit inside the
                    // user's model hierarchy.
                    slotModel.ActorModel.transform.parent = slotModel.transform;
                    slotModel.WeaponModel = weaponModel;
                    slotModel.WeaponModel.transform.parent = slotModel.transform;
                    
                    userInfoModel.SlotModels.Add(slotModel);
                }
                else
                {
                    GameObject slotGameObject = new GameObject("SlotModel");
                    slotGameObject.transform.parent = userInfoModel.transform;

                    SlotModel slotModel = slotGameObject.AddComponent<SlotModel>();
                    slotModel.ActorModel = null;
                    slotModel.WeaponModel = null;

                    userInfoModel.SlotModels.Add(slotModel);
                }
            }

            userInfoModels.Add(userInfoModel);

            if (!_usersInfoIndexTable.ContainsKey(userId))
                _usersInfoIndexTable.Add(userId, userInfoModel);
        }

        public bool CheckUserInfo(string userId)
        {
            bool result = false;
            if (_usersInfoIndexTable.ContainsKey(userId))
                result = true;

            return result;
        }

        public override void Init()
        {
            UnityEngine.Debug.Log("UserInfoStorage => Init)");
        }

        public void OnDestroy()
        {
        }
    }
}
