/*
 * Feeds a lazily built, centered scroll list with one of three kinds of entries: actors or weapons
 * from the inventory storage, or recommended and app friends from the friends storage. It also
 * reports which entry sits in the center. MakeList rebuilds the backing list of Model wrappers and
 * asks the list to refresh, which calls back into GetListItemCount and GetListItem to fill rows.
 * While ShouldCheckSelected is on, Update polls the center system every frame and raises the event
 * for the active type when the centered index changes. The SetCenterForList overloads and
 * TeleportSetCenterForList go the other way: they find a model's row index and move the center to
 * it. Init hooks the center system and the nearest draggable panel, and OnDestroy unhooks them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class InventoryListController : ListControllerBase2
    {
        /// <summary>
        /// Overwritten by every MakeList call, so after Init it is ACTOR until another list is
        /// built; GetListItem and CheckCurrentSelectedItem branch on it to pick which Model field
        /// to read.
        /// </summary>
        [SerializeField]
        private InventoryItemType inventoryTypeToUse;
        /// <summary>
        /// Handed to party rows in GetListItem; the one- and two-argument MakeList overloads reset
        /// it to 0.
        /// </summary>
        [SerializeField]
        long useGameMode = 0;

        public InventoryItemType InventoryTypeToUse
        {
            get
            {
                return inventoryTypeToUse;
            }
        }

        /// <summary>
        /// Each of these three is raised from Update through CheckCurrentSelectedItem, only the one
        /// matching the active type, only when the centered row changed, and only with a non-null
        /// model.
        /// </summary>
        public event System.Action<ActorModel> SelectedActorChanged;
        public event System.Action<WeaponModel> SelectedWeaponChanged;
        public event System.Action<FriendModel> SelectedFriendChanged;
        /// <summary>
        /// Raised whenever the center system reports that its centering move finished.
        /// </summary>
        public event System.Action ScrollFinished;

        /// <summary>
        /// One list row; MakeList sets only the field matching the type being built, so the other
        /// two stay null.
        /// </summary>
        public struct Model
        {
            public ActorModel ActorModel;
            public WeaponModel WeaponModel;
            public FriendModel FriendModel;
        }

        /// <summary>
        /// When false, Update does nothing: no selection events fire and thisPanel is not
        /// re-enabled.
        /// </summary>
        [SerializeField]
        bool shouldCheckSelected;
        public bool ShouldCheckSelected
        {
            get
            {
                return shouldCheckSelected;
            }

            set
            {
                shouldCheckSelected = value;
            }
        }

        /// <summary>
        /// Index of the row last reported as centered, -1 for none. MakeList resets it so the first
        /// poll after a rebuild reports the new center even at the same index: centered at 0 in the
        /// actor list, switch to weapons, -1 != 0 so the weapon event fires for row 0.
        /// </summary>
        [SerializeField]
        private int _centeredIdx = -1;

        /// <summary>
        /// Row order here is the index passed to GetListItem and to the center system.
        /// </summary>
        [SerializeField]
        private List<Model> _itemModels = new List<Model>();

        [SerializeField]
        UIPanel thisPanel = null;

        /// <summary>
        /// Null before any center is reported, when the index is out of range, or when the list
        /// holds weapons or friends.
        /// </summary>
        public ActorModel CenteredActor
        {
            get
            {
                if (0 <= _centeredIdx && _centeredIdx < _itemModels.Count)
                {
                    return _itemModels[_centeredIdx].ActorModel;
                }
                return null;
            }
        }

        /// <summary>
        /// Same bounds rule; null while the list shows actors or friends.
        /// </summary>
        public WeaponModel CenteredWeapon
        {
            get
            {
                if (0 <= _centeredIdx && _centeredIdx < _itemModels.Count)
                {
                    return _itemModels[_centeredIdx].WeaponModel;
                }
                return null;
            }
        }

        public FriendModel CenteredFriend
        {
            get
            {
                if (0 <= _centeredIdx && _centeredIdx < _itemModels.Count)
                {
                    return _itemModels[_centeredIdx].FriendModel;
                }
                return null;
            }
        }

        /// <summary>
        /// Set in Init from the nearest UIDraggablePanel among the parents.
        /// </summary>
        UIDraggablePanel drag;
        [SerializeField]
        UICenterSystemForLazy centerSystem = null;
        
        /// <summary>
        /// Requires centerSystem to be assigned and a UIDraggablePanel in a parent, since both are
        /// subscribed to without checks; the actor list is built and row 0 centered before the
        /// handlers are attached.
        /// </summary>
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            MakeList(InventoryItemType.ACTOR);
            
            UiList.SetVisibleIdx(0, UIListLazy.Alignment.Center);

            // closest draggablepanel
            drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);

            centerSystem.onFinished += OnScrollFinished;

            drag.onDragStarted += OnDragStarted;
            drag.onDragFinished += OnDragFinished;
        }

        /// <summary>
        /// Detaches what Init attached so the center system and drag panel stop calling into this
        /// object.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Assigning null drops every handler on onFinished, not only OnScrollFinished.
            centerSystem.onFinished = null;
            centerSystem.onFinished -= OnScrollFinished;

            drag.onDragStarted -= OnDragStarted;
            drag.onDragFinished -= OnDragFinished;
        }

        /// <summary>
        /// If the storage needed for the type is null, it returns right after clearing, leaving an
        /// empty list without enabling the center system or refreshing the UI. The start argument
        /// is not read.
        /// </summary>
        public void MakeList(InventoryItemType type, int start, long useGameMode)
        {
            this.useGameMode = useGameMode;

            _itemModels.Clear(); // show another type. so clear list.
            _centeredIdx = -1;

            InventoryStorage storage = ModelManager.Instance.InventoryStorage;

            inventoryTypeToUse = type;
            // Actors and weapons keep storage order; a type other than the three listed leaves the
            // list empty but still refreshes.
            if (type == InventoryItemType.ACTOR)
            {
                if (storage == null)
                {
                    return;
                }
                foreach (ActorModel model in storage.Actors)
                {
                    _itemModels.Add(new Model() { ActorModel = model });
                }
            }
            else if (type == InventoryItemType.WEAPON)
            {
                if (storage == null)
                {
                    return;
                }
                foreach (WeaponModel model in storage.Weapons)
                {
                    _itemModels.Add(new Model() { WeaponModel = model });
                }
            }
            else if (type == InventoryItemType.PARTY)
            {
                // Party rows put recommended friends first, then app friends with a nickname: 2
                // recommended plus 3 app friends, one without a nickname, gives 4 rows, with rows
                // 0 and 1 the recommended ones.
                FriendsStorage fStorage = ModelManager.Instance.FriendsStorage;
                if (fStorage == null)
                {
                    return;
                }

                // Builds the recommendation list on demand when it is empty; if it is still empty,
                // only app friends appear.
                if (ModelManager.Instance.FriendsStorage.SelectedRecommendFriends.Count == 0)
                {
                    ModelManager.Instance.FriendsStorage.MakeRecommendFriendList();
                }

                foreach (FriendModel model in fStorage.SelectedRecommendFriends)
                {
                    _itemModels.Add(new Model() { FriendModel = model });
                }

                // No check against the recommended list is made here, so a friend in both lists
                // gets two rows.
                foreach (FriendModel model in fStorage.AppFriends)
                {
                    if (!string.IsNullOrEmpty(model.Nickname))
                    {
                        _itemModels.Add(new Model() { FriendModel = model });
                    }
                }
            }

            // Re-enables centering, then makes the lazy list rebuild its rows from _itemModels.
            centerSystem.enabled = true;

            UiList.RefreshAll();
        }

        public void MakeList(InventoryItemType type, int start)
        {
            MakeList(type, start, 0);
        }

        public void MakeList(InventoryItemType type)
        {
            MakeList(type, 0);
        }

        /// <summary>
        /// Finds the first row whose WeaponModel equals the argument by ==, and hands that index to
        /// the center system. It does nothing if no row matches or centerSystem is null.
        /// _centeredIdx is left alone; the next Update poll picks up the new center.
        /// </summary>
        public void SetCenterForList(WeaponModel weaponModelToCenter)
        {
            if (centerSystem != null)
            {
                for (int i = 0; i < _itemModels.Count; i++)
                {
                    if (_itemModels[i].WeaponModel != null)
                    {
                        if (_itemModels[i].WeaponModel == weaponModelToCenter)
                        {
                            centerSystem.SetCenter(i);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same search as the weapon overload, matching ActorModel.
        /// </summary>
        public void SetCenterForList(ActorModel actorModelToCenter)
        {
            if (centerSystem != null)
            {
                for (int i = 0; i < _itemModels.Count; i++)
                {
                    if (_itemModels[i].ActorModel != null)
                    {
                        if (_itemModels[i].ActorModel == actorModelToCenter)
                        {
                            centerSystem.SetCenter(i);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same search again, matching FriendModel.
        /// </summary>
        public void SetCenterForList(FriendModel friendModelToCenter)
        {
            if (centerSystem != null)
            {
                for (int i = 0; i < _itemModels.Count; i++)
                {
                    if (_itemModels[i].FriendModel != null)
                    {
                        if (_itemModels[i].FriendModel == friendModelToCenter)
                        {
                            centerSystem.SetCenter(i);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes any ModelBase and uses its runtime type to pick which row field to compare. A
        /// model of another type matches nothing, and a match calls TeleportSetCenter rather than
        /// SetCenter.
        /// </summary>
        public void TeleportSetCenterForList(ModelBase model)
        {
            if (centerSystem != null)
            {
                for (int i = 0; i < _itemModels.Count; i++)
                {
                    if(model is FriendModel)
                    {
                        if (_itemModels[i].FriendModel != null)
                        {
                            if (_itemModels[i].FriendModel == (model as FriendModel))
                            {
                                centerSystem.TeleportSetCenter(i);
                                return;
                            }
                        }
                    }
                    else if(model is ActorModel)
                    {
                        if (_itemModels[i].ActorModel != null)
                        {
                            if (_itemModels[i].ActorModel == (model as ActorModel))
                            {
                                centerSystem.TeleportSetCenter(i);
                                return;
                            }
                        }
                    }
                    else if(model is WeaponModel)
                    {
                        if (_itemModels[i].WeaponModel != null)
                        {
                            if (_itemModels[i].WeaponModel == (model as WeaponModel))
                            {
                                centerSystem.TeleportSetCenter(i);
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Also re-enables thisPanel whenever something has disabled it, but only while checking is
        /// on.
        /// </summary>
        public void Update()
        {
            if (shouldCheckSelected)
            {
                CheckCurrentSelectedItem();
                if (thisPanel != null && !thisPanel.enabled)
                {
                    thisPanel.enabled = true;
                }
            }
        }

        /// <summary>
        /// Needs centerSystem. Example: with 5 rows, a center move from 1 to 3 stores 3 and raises
        /// the event with row 3. A reported index of 7 is ignored and the old value kept. The index
        /// is stored even without subscribers, so a later subscriber hears nothing until the center
        /// moves again.
        /// </summary>
        private void CheckCurrentSelectedItem()
        {
            int centeredIdxNow = centerSystem.CenteredIdx;
            if (_centeredIdx != centeredIdxNow && 0 <= centeredIdxNow && centeredIdxNow < _itemModels.Count)
            {
                _centeredIdx = centeredIdxNow;
                if (inventoryTypeToUse == InventoryItemType.ACTOR)
                {
                    // SelectedActorChanged
                    if (SelectedActorChanged != null)
                    {
                        ActorModel actorSelected = _itemModels[_centeredIdx].ActorModel;
                        if (actorSelected != null)
                        {
                            SelectedActorChanged(actorSelected);
                        }
                    }
                }
                else if (inventoryTypeToUse == InventoryItemType.WEAPON)
                {
                    // SelectedWeaponChanged
                    if (SelectedWeaponChanged != null)
                    {
                        WeaponModel weaponSelected = _itemModels[_centeredIdx].WeaponModel;
                        if (weaponSelected != null)
                        {
                            SelectedWeaponChanged(weaponSelected);
                        }
                    }
                }
                else if (inventoryTypeToUse == InventoryItemType.PARTY)
                {
                    // SelectedFriendChanged
                    if (SelectedFriendChanged != null)
                    {
                        FriendModel friendSelected = _itemModels[_centeredIdx].FriendModel;
                        if (friendSelected != null)
                        {
                            SelectedFriendChanged(friendSelected);
                        }
                    }
                }
            }
        }
        
        #region implemented abstract members of ListControllerBase
        /// <summary>
        /// Tells the lazy list how many rows to lay out.
        /// </summary>
        public override int GetListItemCount()
        {
            return _itemModels.Count;
        }

        /// <summary>
        /// Reuses the recycled Transform or makes a new one. Party rows go to PartyItemController
        /// along with useGameMode; other rows go to InventoryItemController, with the actor model
        /// for ACTOR and the weapon model otherwise. A row without the expected component is
        /// returned unfilled.
        /// </summary>
        public override Transform GetListItem (int idx, Transform recycle)
        {
            Transform item = recycle ?? MakeItemToAdd();

            if (inventoryTypeToUse == InventoryItemType.PARTY)
            {
                PartyItemController ic = item.GetComponent<PartyItemController>();
                // not null
                if (ic != null)
                {
                    ic.SetItemInfo (_itemModels [idx].FriendModel, useGameMode);
                    ic.Count = idx;
                }
            }
            else
            {
                InventoryItemController ic = item.GetComponent<InventoryItemController>();
                // not null
                if (ic != null)
                {
                    Model invenModel = _itemModels[idx];

                    ModelBase modelBase = null;

                    if (inventoryTypeToUse == InventoryItemType.ACTOR)
                    {
                        modelBase = invenModel.ActorModel;
                    }
                    else
                    {
                        modelBase = invenModel.WeaponModel;
                    }

                    ic.SetItemInfo(modelBase);
                    ic.Count = idx;
                }
            }
            return item;
        }
        #endregion

        #region 이벤트 처리
		/// <summary>
		/// Forwards the center system's finish to ScrollFinished subscribers.
		/// </summary>
		void OnScrollFinished(){
			if (ScrollFinished != null) {
				ScrollFinished();
			}
		}

        void OnDragFinished()
        {

        }

        void OnDragStarted()
        {

        }
        #endregion
    }
}
