/*
 * Keeps the state of one play session: the stage rotation, the item loadout copied from other
 * storages, and the results the server pushes through the API cache. Init subscribes
 * OnApiDataChanged to the cache keys and then calls PrepareForGameplay, which copies item counts
 * and slot counts and resets the stage order through FindNextStage. When a score_info change
 * arrives, the current GameResultModel becomes the previous one, and a new child GameObject holds
 * the server scores together with the kill and ruby figures from the local ScoreModel. OnDestroy
 * removes the cache subscription again.
 */
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR.Cache;

namespace Telreto.FxR
{
    public class GamePlayStorage : StorageBase
    {
        #region Session
        [SerializeField]
        private long _gameId;
        [SerializeField]
        private int _dWorld;
        [SerializeField]
        private double _gotExp;
        #endregion

        #region Item
        [SerializeField]
        private bool shieldItemApply; //보호막 착용 여부
        [SerializeField]
        private bool rubyplusItemApply; //루비 증폭 착용 여부
        [SerializeField]
        private bool magnetItemApply; //루비 반경 확대 착용 여부

        /// <summary>
        /// Starts at 1 and is overwritten from ItemStorage in PrepareForGameplay when that storage
        /// exists.
        /// </summary>
        private int resurrectionItemLeft = 1; //남은 부활 아아템 개수
        private int berserkItemLeft = 1; //남은 광폭화 아아템 개수

        /// <summary>
        /// PrepareForGameplay sets this to CurBerserkSlotAdd + 1, so the base slot plus any added
        /// slots.
        /// </summary>
        private int berserkSlotCount = 1; // 광폭화 슬롯 개수(모험 레벨에 종속적)

        #endregion

        [SerializeField]
        private WorldAwardModel worldAward; // 튜토리얼 보상 모델.

        #region Stage
        /// <summary>
        /// Empty until FindNextStage first rebuilds it; it then holds "Stage1" through "Stage" +
        /// (stageIndexMax + 1), which is five names with the default of 4.
        /// </summary>
        private readonly List<string> stageNameList = new List<string>();
        private int stageIndexMax = 4; // 멀티는 stage1 ~ stage5
        private string overrideStageName; // 스토리뷰에서 강제된 스테이지(Selected Story)
        /// <summary>
        /// Starts equal to stageIndexMax so that the first FindNextStage call takes the rebuild
        /// branch instead of stepping forward.
        /// </summary>
        private int currentStageIndex = 4;
        /// <summary>
        /// The first rebuild keeps Stage1..Stage5 in natural order; every later rebuild shuffles.
        /// </summary>
        private bool isFirstlyAskedShuffle = true;
        #endregion
        [SerializeField]
        private ScoreModel scoreModel;
        [SerializeField]
        private GameResultModel previousGameResult;
        [SerializeField]
        private GameResultModel currentGameResult;
        [SerializeField]
        private GameObject gameModelParent;

        public EndReason endReason;

        #region property
        public long GameId
        {
            get { return _gameId; }
        }

        public int DeltaWorld
        {
            get { return _dWorld; }
        }

        public double ExpForAnimation
        {
            get { return _gotExp; }
        }

        public int ResurrectionItemLeft
        {
            get { return this.resurrectionItemLeft; }
        }

        public int BerserkItmeLeft
        {
            get { return this.berserkItemLeft; }
        }

        public int BerserkSlotCount
        {
            get { return this.berserkSlotCount; }
        }

        public bool ShieldItemApply
        {
            get
            {
                return shieldItemApply;
            }
            set
            {
                shieldItemApply = value;
            }
        }

        public bool RubyplusItemApply
        {
            get
            {
                return rubyplusItemApply;
            }
            set
            {
                rubyplusItemApply = value;
            }
        }

        public bool MagnetItemApply
        {
            get
            {
                return magnetItemApply;
            }
            set
            {
                magnetItemApply = value;
            }
        }

        public WorldAwardModel TutorialAward { get { return worldAward; } set { worldAward = value; } }

        public int Stage
        {
            get { return stageIndexMax; }
        }

        /// <summary>
        /// A story override wins; otherwise this indexes stageNameList, which is only filled after
        /// FindNextStage has run, as it does in Init through PrepareForGameplay.
        /// </summary>
        public string StageName
        {
            get
            {
                if (string.IsNullOrEmpty(overrideStageName))
                {
                    return stageNameList[currentStageIndex];
                }
                return overrideStageName;
            }
        }

        public string NextStageName
        {
            get
            {
                if (string.IsNullOrEmpty(overrideStageName))
                {
                    return stageNameList[currentStageIndex];
                }
                return overrideStageName;
            }
        }

        public ScoreModel ScoreModel
        {
            get
            {
                return scoreModel;
            }

            set
            {
                scoreModel = value;
            }
        }

        public GameResultModel PreviousGameModel
        {
            get
            {
                return previousGameResult;
            }
        }

        public GameResultModel CurrentGameResult
        {
            get
            {
                return currentGameResult;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Steps through the list one stage per call and rebuilds it after the last one. With
        /// stageIndexMax 4, index 4 rebuilds the list and sets index 0; the next four calls move to
        /// 1, 2, 3 and 4; the fifth call rebuilds again. After a shuffle, if the new first stage
        /// equals the one just played, it swaps places with the last slot so the same stage does
        /// not repeat back to back.
        /// </summary>
        public void FindNextStage()
        {
            if (currentStageIndex < stageIndexMax)
            {
                currentStageIndex++;
            }
            else
            {
                var prevStageName = null as string;
                // Remembers the stage at the current index before Clear, so the shuffle can
                // compare against it; it stays null when the list is still too short.
                if (stageNameList != null && stageNameList.Count > currentStageIndex)
                {
                    prevStageName = stageNameList[currentStageIndex];
                }
                stageNameList.Clear();
                for (int i = 0; i < stageIndexMax + 1; i++)
                {
                    stageNameList.Add("Stage" + (i + 1));
                }
                if (isFirstlyAskedShuffle)
                {
                    isFirstlyAskedShuffle = false;
                }
                else
                {
                    Shuffler.Shuffle(stageNameList);
                    if (stageNameList[0].Equals(prevStageName))
                    {
                        var temp = stageNameList[0];
                        stageNameList[0] = stageNameList[stageIndexMax];
                        stageNameList[stageIndexMax] = temp;
                    }
                }

                currentStageIndex = 0;
            }
        }

        public override void Init()
        {
            base.Init();
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            cache.Register(OnApiDataChanged, new string[] { "game_id", "got_exp", "score_info", "dworld", "award" });

            PrepareForGameplay();

            Debug.Log("GamePlayStorage => Init)");
        }

        /// <summary>
        /// Story mode forces the story's map theme; otherwise the override is cleared. If
        /// SettingStorage is null, the old override is kept. Setting the index to stageIndexMax
        /// makes FindNextStage rebuild the list and start again at index 0.
        /// </summary>
        public void PrepareForGameplay()
        { 
            if (ModelManager.Instance.SettingStorage != null)
            {
                if (ModelManager.Instance.SettingStorage.StoryModeActive)
                {
                    overrideStageName = ModelManager.Instance.StoryStorage.SelectedStoryModel.MapThemeName;
                }
                else
                {
                    overrideStageName = null;
                }
            }
            currentStageIndex = stageIndexMax;
            FindNextStage();

            // If ItemStorage or AdventureLevelStorage is missing, the values from the last session
            // or the field defaults stay in place.
            ItemStorage itemStorage = ModelManager.Instance.ItemStorage;
            if (itemStorage != null)
            {
                berserkItemLeft = itemStorage.BerserkCount;
                resurrectionItemLeft = itemStorage.RevivalCount;
                shieldItemApply = itemStorage.ShieldApply;
                rubyplusItemApply = itemStorage.RubyplusApply;
                magnetItemApply = itemStorage.MagnetApply;
            }

            AdventureLevelStorage adventureLevelStorage = ModelManager.Instance.AdventureLevelStorage;
            if (adventureLevelStorage != null)
            {
                berserkSlotCount = adventureLevelStorage.CurBerserkSlotAdd + 1;
            }
        }

        /// <summary>
        /// Destroys the ScoreModel's GameObject at once and drops the reference; scoreModel must be
        /// non-null here.
        /// </summary>
        public void RemoveTrialGameplay()
        {
            GameObject.DestroyImmediate(scoreModel.gameObject);
            scoreModel = null;
        }

        public void OnDestroy()
        {
            var instance = ApiManager.Instance;
            if (instance != null && instance.Cache != null)
            {
                instance.Cache.Unregister(OnApiDataChanged);
            }
        }

        /// <summary>
        /// Server numbers arrive as doubles and are cast down, for example 12345.0 to the long
        /// 12345. game_id is read from the whole cache rather than from the changed table, so it is
        /// refreshed on any callback while the key exists.
        /// </summary>
        public void OnApiDataChanged(Hashtable previous, Hashtable changed)
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            if (cache.ContainsKey("game_id"))
            {
                _gameId = (long)(double)cache["game_id"];
            }

            if (changed.ContainsKey("got_exp"))
            {
                _gotExp = (double)changed["got_exp"];
            }

            if (changed.ContainsKey("score_info"))
            {
                // Only one earlier result is kept: the oldest is destroyed, and the current one is
                // renamed and moved into the previous slot.
                if (previousGameResult != null)
                {
                    GameObject.DestroyImmediate(previousGameResult.gameObject);
                    previousGameResult = null;
                }
                if (currentGameResult != null)
                {
                    previousGameResult = currentGameResult;
                    previousGameResult.gameObject.name = "Previous ResultScoreModel";
                    currentGameResult = null;
                }

                // The new result is parented under this storage's transform, so it lives alongside
                // the storage object.
                currentGameResult = new GameObject("Current ResultScoreModel").AddComponent<GameResultModel>();
                currentGameResult.transform.parent = this.transform;
                Hashtable result = changed["score_info"] as Hashtable;
                currentGameResult.totalScore = (long)(double)result["total_score"];
                currentGameResult.distanceScore = (long)(double)result["distance_score"];
                currentGameResult.distance = (long)(double)result["distance"];
                currentGameResult.comboScore = (long)(double)result["combo_score"];
                // Kill and ruby scores come from the local ScoreModel; without one they keep the
                // GameResultModel defaults.
                if (scoreModel != null)
                {
                    currentGameResult.killScore = scoreModel.Score;
                    currentGameResult.rubyScore = scoreModel.Golds;
                }
            }

            if (changed.ContainsKey("dworld"))
            {
                _dWorld = (int)(double)changed["dworld"];
            }

            // 튜토리얼 보상
            if (changed.ContainsKey("world_award"))
            {
                Hashtable award_info = changed["world_award"] as Hashtable;
                // Each award change builds a new WorldAwardModel child; worldAward then refers to
                // the newest one, which Init fills from the award table.
                WorldAwardModel award = new GameObject().AddComponent<WorldAwardModel>();
                award.transform.parent = this.transform;
                award.gameObject.name = "WorldAward";
                worldAward = award;
                worldAward.Init(award_info);
            }

            // 보물상자 보상
            if (changed.ContainsKey("award"))
            {
                Hashtable award_info = changed["award"] as Hashtable;
                // Same construction as for world_award, for the "award" key, so both keys feed the
                // same worldAward field.
                WorldAwardModel award = new GameObject().AddComponent<WorldAwardModel>();
                award.transform.parent = this.transform;
                award.gameObject.name = "WorldAward";
                worldAward = award;
                worldAward.Init(award_info);
            }
        }
        #endregion
    }
}
