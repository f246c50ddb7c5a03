/*
 * Keeps the client-side gotcha board: whenever the cached "gotcha_list" or "gotcha_refresh_timer"
 * entry changes, it rebuilds one list of GotchaModel objects per board class under gotchaParent
 * and reloads the refresh countdown. Init registers OnSessionChanged with the ApiManager cache and
 * OnDestroy unregisters it. RefreshList collects the board keys, then GenerateGotchaModel fills
 * each class list through GenerateGotchaModelReally, which turns one Hashtable entry into a model
 * with a slot or weapon child. Update counts GotchaRefreshTimer down by real elapsed time and,
 * once it drops below zero while the gotcha screen is focused, asks for one forced reload at a
 * time. GenerateGotchaModelForResult builds a single "TempGotcha" object for showing a draw
 * result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.GUI;

namespace Telreto.FxR
{
    /// <summary>
    /// 가챠 데이터 저장 공간
    /// </summary>
    public class GotchaStorage : StorageBase
    {
        /// <summary>
        /// 가챠 리스트가 갱신되었을때 호출
        /// </summary>
        public event System.Action GotchaListChanged;

        /// <summary>
        /// 가챠 리프레시 시간이 갱신되었을때 호출
        /// </summary>
        public event System.Action GotchaRefreshTimeChanged;

        /// <summary>
        /// 가챠판 티켓 갯수가 바뀔때 호출
        /// </summary>
        public event System.Action GotchaTicketChanged;

        /// <summary>
        /// 가챠 리프레시 시간
        /// </summary>
        public double GotchaRefreshTimer = -9999d;

        /// <summary>
        /// Timer value at the moment GotchaRefreshTimeChanged was last raised. Update re-raises the
        /// event once the live timer is a second or more away from it, so listeners hear about the
        /// countdown roughly once per second: timer 100 and this 100, then after enough frames the
        /// timer reaches 99.0, the gap is 1, the event fires and this becomes 99.
        /// </summary>
        public double GotchaTimeWhenCallbacked = -1;

        /// <summary>
        /// Added to GotchaRefreshTimer when the countdown runs out while the board is focused. It
        /// is public and is not assigned anywhere in this class.
        /// </summary>
        public double GotchaRefreshPeriod = -1;

        /// <summary>
        /// Time of the previous Update in TimeUtil.UnixTimeNow units; a negative value means no
        /// frame has run yet, so the first frame gets a dt of 0.
        /// </summary>
        private double _lastUpdatedTime = -1;

        // 가챠 키들
        private List<string> gotchaKeys = new List<string>();

        // 가챠 모델 부모 객체
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject gotchaParent;

        // 골드용 가챠 모델
        [UnityEngine.SerializeField]
        private List<GotchaModel> goldGotchaModelList = new List<GotchaModel>();

        // 실버용 가챠 모델
        [UnityEngine.SerializeField]
        private List<GotchaModel> silverGotchaModelList = new List<GotchaModel>();

        // 브론즈용 가챠 모델
        [UnityEngine.SerializeField]
        private List<GotchaModel> bronzeGotchaModelList = new List<GotchaModel>();

        // 스페셜용 가챠 모델
        [UnityEngine.SerializeField]
        private List<GotchaModel> specialGotchaModelList = new List<GotchaModel>();
        
        // 가챠 키들
        public List<string> GotchaKeys
        {
            get { return gotchaKeys; }
        }

        // 골드용 가챠 모델
        public List<GotchaModel> GoldGotchaModelList
        {
            get { return goldGotchaModelList; }
        }

        // 실버용 가챠 모델
        public List<GotchaModel> SilverGotchaMomdelList
        {
            get { return silverGotchaModelList; }
        }

        // 브론즈용 가챠 모델
        public List<GotchaModel> BronzeGotchaModelList
        {
            get { return bronzeGotchaModelList; }
        }

        // 스페셜용 가챠 모델
        public List<GotchaModel> SpecialGotchaModelList
        {
            get { return specialGotchaModelList; }
        }

        /// <summary>
        /// 문자열로 참조
        /// </summary>
        /// <value>The <see cref="Telreto.FxR.GotchaStorage"/>.</value>
        public List<GotchaModel> this[string boardclass]
        {
            get
            {
                // ToLower makes the lookup case-insensitive, so "Gold" and "gold" both return
                // goldGotchaModelList.
                switch (boardclass.ToLower())
                {
                    case "gold"   :    return goldGotchaModelList;
                    case "silver" : return silverGotchaModelList;
                    case "bronze" : return bronzeGotchaModelList;
                    case "special": return specialGotchaModelList;
                }
                
                // Any other class name yields null. GenerateGotchaModel passes this result
                // straight to Clear, so every key in gotcha_list has to be one of the four names
                // above.
                return null;                
            }
        }

        /// <summary>
        /// 초기화
        /// </summary>
        public override void Init()
        {
            base.Init();

            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            // One callback covers both keys; a change to either one rebuilds the whole board
            // through OnSessionChanged.
            cache.Register(OnSessionChanged, new string[] { 
                "gotcha_list", 
                "gotcha_refresh_timer" 
            });

            UnityEngine.Debug.Log("GotchaStorage => Init)");
        }

        public void OnDestroy()
        {
            ApiManager am = ApiManager.Instance;
            // Both the manager and its cache are checked, so destruction does nothing when either
            // is absent.
            if (am != null && am.Cache != null)
            {
                am.Cache.Unregister(OnSessionChanged);
            }
        }

        /// <summary>
        /// 리스트 갱신
        /// </summary>
        public void RefreshList()
        {
            // Keys are rebuilt from scratch and follow the Hashtable's enumeration order, which
            // has no defined sequence.
            gotchaKeys.Clear();

            // create Gotcha Model
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            // The entry must be a Hashtable keyed by board class; the loop below dereferences it
            // directly.
            Hashtable gotchaTable = cache["gotcha_list"] as Hashtable;

            foreach (var key in gotchaTable.Keys)
            {
                gotchaKeys.Add(key.ToString());
            }

            // Has to run after gotchaKeys is filled, because GenerateGotchaModel iterates those
            // keys rather than the table.
            GenerateGotchaModel(gotchaTable);

            // Unboxing needs the cached value to be a boxed double; any other boxed type throws
            // InvalidCastException.
            GotchaRefreshTimer = (double)cache["gotcha_refresh_timer"];

            OnGotchaRefreshChanged();
        }

        private void OnSessionChanged(Hashtable previous, Hashtable changed)
        {
            // update session
            RefreshList();

            // call event
            if (GotchaListChanged != null)
            {
                // RefreshList has already raised GotchaRefreshTimeChanged, so listeners see the
                // timer event before this list event.
                GotchaListChanged();
            }
        }

        /// <summary>
        /// Hashtable에서 GotchaModel로 변환하기
        /// </summary>
        /// <param name="gotchaTable">Gotcha table.</param>
        private void GenerateGotchaModel(Hashtable gotchaTable)
        {
            // Runs once per rebuild, before any class list is refilled under the same parent.
            ClearItem(gotchaParent.transform);

            if (gotchaTable != null)
            {
                foreach (string type in gotchaKeys)
                {
                    GenerateGotchaModel(gotchaTable, this[type], type);
                }
            }
        }

        private void GenerateGotchaModel(Hashtable gotchaTable, List<GotchaModel> target, string type)
        {
            // Emptying the list only drops references to the old models.
            target.Clear();

            int index = 0;

            // Each class entry is an ArrayList of Hashtables, one per board slot, in board order.
            foreach (object infoForModel in gotchaTable[type] as ArrayList)
            {
                GotchaModel gotchaModel = GenerateGotchaModelReally(infoForModel as Hashtable);

                gotchaModel.transform.parent = gotchaParent.transform;
                // For type "gold" at index 2 this names the object "Gotcha (GOLD) 2".
                gotchaModel.gameObject.name = "Gotcha (" + type.ToUpper() + ") " + index;

                index++;

                target.Add(gotchaModel);
            }
        }

        private GotchaModel GenerateGotchaModelReally(Hashtable infoForModel)
        {
            // Each model gets its own new GameObject. The amount arrives as a boxed double and is
            // truncated to int, so 3.0 becomes 3.
            GotchaModel gotchaModel = new UnityEngine.GameObject().AddComponent<GotchaModel>();

            // Amount
            gotchaModel.Amount = (int)(double)infoForModel["amount"];

            // Create SlotModel
            switch (infoForModel["product_type"] as string)
            {
                // Leaves GotchaType at its default and attaches no child model; the amount and
                // rank are still set.
                case "empty":
                    // Dummy. Nothing to do.
                    break;
                case "character":
                    gotchaModel.GotchaType = GotchaType.ACTOR;
                    gotchaModel.SlotModel = GenerateSlotModel(infoForModel["product_info"] as Hashtable);

                    // 가챠에서는 무기를 수집하지 않도록 한다.
                    UnityEngine.Object.Destroy(gotchaModel.SlotModel.WeaponModel.gameObject);
                    // Object.Destroy only takes effect at the end of the frame, so the reference
                    // is cleared now to keep the slot from pointing at a weapon that is about to
                    // vanish.
                    gotchaModel.SlotModel.WeaponModel = null;

                    // The slot is moved under the gotcha object so the two are parented together.
                    gotchaModel.SlotModel.transform.parent = gotchaModel.transform;

                    break;
                case "weapon":
                    gotchaModel.GotchaType = GotchaType.WEAPON;
                    gotchaModel.WeaponModel = GenerateWeaponModel(infoForModel["product_info"] as Hashtable);

                    gotchaModel.WeaponModel.transform.parent = gotchaModel.transform;
                    break;
                // Item products only set the type and get no child model.
                case "berserk": // 버서크 적용 아이템
                    gotchaModel.GotchaType = GotchaType.ITEM_BERSERK;
                    break;
                case "revival": // 리밸 적용 아이템
                    gotchaModel.GotchaType = GotchaType.ITEM_REVIVAL;

                    break;
            }

            // Rank is read for every product type, including "empty".
            gotchaModel.Rank = infoForModel["rank"] as string;

            return gotchaModel;
        }

        /// <summary>
        /// Hashtable에서 가챠결과용 GotchaModel로 변환하기
        /// </summary>
        /// <param name="infoForModel">Info for model.</param>
        public GotchaModel GenerateGotchaModelForResult(Hashtable infoForModel)
        {
            GotchaModel gotchaModel = GenerateGotchaModelReally(infoForModel);

            // 이전 것 삭제
            UnityEngine.GameObject obj = UnityEngine.GameObject.Find("TempGotcha");
            // Looks for the old result before the new model is renamed, so Find cannot return the
            // object just built. Because Destroy is deferred, the old object lingers until the
            // frame ends.
            if (obj != null) UnityEngine.Object.Destroy(obj);

            // Placed beside the board container rather than inside it.
            gotchaModel.transform.parent = gotchaParent.transform.parent;
            gotchaModel.gameObject.name = "TempGotcha";

            if (gotchaModel.isItem())
            {
                // Item results always carry idx and grade.
                gotchaModel.IndexOnBoard = (int)(double)infoForModel["idx"];
                gotchaModel.Grade = infoForModel["grade"] as string;
            }
            else
            {
                // For non-items inven_id arrives as a string, is parsed as double and then
                // truncated, so "12" becomes 12. idx and grade are optional on this path.
                gotchaModel.InvenID = (int)(double.Parse(infoForModel["inven_id"] as string));
                if (infoForModel["idx"] != null)
                {
                    gotchaModel.IndexOnBoard = (int)(double)infoForModel["idx"];
                }
                if (infoForModel["grade"] != null)
                {
                    gotchaModel.Grade = infoForModel["grade"] as string;
                }
            }

            return gotchaModel;
        }

        private SlotModel GenerateSlotModel(Hashtable infoForModel)
        {
            UnityEngine.GameObject actorModelGameObject = new UnityEngine.GameObject("ActorModel");
            ActorModel actorModel = actorModelGameObject.AddComponent<ActorModel>();
            if (actorModel != null)
            {
                // The actor is built from product_info. The weapon below gets a null info table,
                // and the character path in GenerateGotchaModelReally then removes that weapon.
                actorModel.Init(infoForModel);
            }

            UnityEngine.GameObject weaponModelGameObject = new UnityEngine.GameObject("WeaponModel");
            WeaponModel weaponModel = weaponModelGameObject.AddComponent<WeaponModel>();
            if (weaponModel != null)
            {
                weaponModel.Init(null);
            }

            UnityEngine.GameObject gameObject = new UnityEngine.GameObject("SlotModel");
            SlotModel slotModel = gameObject.AddComponent<SlotModel>();
            slotModel.ActorModel = actorModel;
            slotModel.WeaponModel = weaponModel;

            // Both children are parented to the slot so they move and get destroyed along with it.
            slotModel.ActorModel.transform.parent = slotModel.transform;
            slotModel.WeaponModel.transform.parent = slotModel.transform;

            return slotModel;
        }

        private WeaponModel GenerateWeaponModel(Hashtable infoForModel)
        {
            UnityEngine.GameObject gameObject = new UnityEngine.GameObject("WeaponModel");

            WeaponModel weaponModel = gameObject.AddComponent<WeaponModel>();
            if (weaponModel != null)
            {
                // Init receives product_info unchanged.
                weaponModel.Init(infoForModel);
            }
            return weaponModel;
        }

        protected virtual void OnGotchaTicketChanged()
        {
            if (GotchaTicketChanged != null)
            {
                // Raised only when there are subscribers.
                GotchaTicketChanged();
            }
        }

        protected virtual void OnGotchaRefreshChanged()
        {
            if (GotchaRefreshTimeChanged != null)
            {
                GotchaRefreshTimeChanged();
            }

            // Recorded after listeners run, so Update's one-second comparison restarts from this
            // value.
            GotchaTimeWhenCallbacked = GotchaRefreshTimer;
        }

        // Update is called once per frame
        void Update()
        {
            // 현재 인게임 중이거나 현재 로딩 중이면 갱신 중단
            if (SceneLoadManager.Instance.IsInGameLoaded)
            {
                // While in game, neither the clock nor the timer advances. _lastUpdatedTime also
                // stays put, so the first frame back gets a dt covering the whole in-game stretch.
                return;
            }

            double now = TimeUtil.UnixTimeNow();

            // init
            if (_lastUpdatedTime < 0)
            {
                // On the first frame dt comes out as 0 instead of the whole Unix time.
                _lastUpdatedTime = now;
            }

            // calculate dt
            double dt = now - _lastUpdatedTime;
            _lastUpdatedTime = now;

            if (Math.Abs(GotchaRefreshTimer - GotchaTimeWhenCallbacked) >= 1)
            {
                OnGotchaRefreshChanged();
            }

            // For example, timer 0.5 with dt 0.8 becomes -0.3 and enters the loop below.
            GotchaRefreshTimer -= dt;
            // At most one reload starts per frame: onChangeGotcha is set before
            // GotchaRefreshPeriod is added, so the next pass takes the break.
            while (GotchaRefreshTimer < 0)
            {
                if (GUIController.Instance != null)
                {
                    // if focusing gotcha and no loading waiting
                    if (GUIController.Instance.IsFocusing == GUIController.FocusTo.Gotcha && onChangeGotcha == false)
                    {
                        onChangeGotcha = true;

                        // The callback re-raises both events and clears onChangeGotcha, which
                        // allows the next reload.
                        PageInfoUtil.ForceLoadGotchaInfo(() =>
                        {
                            if (GotchaListChanged != null)
                            {
                                GotchaListChanged();
                            }

                            if (GotchaRefreshTimeChanged != null)
                            {
                                GotchaRefreshTimeChanged();
                            }

                            onChangeGotcha = false;
                        });

                        // 리프레시를 이렇게
                        GotchaRefreshTimer += GotchaRefreshPeriod;
                    }
                    else
                    {
                        // Leaves the timer negative, so the loop is tried again on every frame
                        // until the gotcha screen is focused.
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// True from the moment a forced reload is requested until its callback runs; it blocks
        /// overlapping requests.
        /// </summary>
        private bool onChangeGotcha = false;
    }
}
