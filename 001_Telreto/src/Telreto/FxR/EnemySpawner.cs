/*
 * Sets life and score for enemies from per-mode leveling JSON tables, and places, skins and buffs
 * each object it spawns. Init loads the table once, taking the Blitz file over Hell over Normal
 * from the settings at that moment. SetLifeOfObjects and SpawnObject both call Init first, so
 * either may run before the other. SetLifeOfObjects writes per-stage values into the slot models.
 * SpawnObject creates an actor, positions it, applies a random slot skin and drop settings, then
 * rescales its HP for the active mode. Spawned actors and their types sit in two parallel lists
 * that RefreshModelForEnemies re-skins and prunes.
 */
using Telreto.FxR.Api;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{ 
    public class EnemySpawner : MonoBehaviour
    {
        [SerializeField]
        private string levelingForNormalName = "Leveling_Normal.json";
        [SerializeField]
        private string levelingForHellName = "Leveling_Hell.json";
        [SerializeField]
        private string levelingForBlitzName = "Leveling_Blitz.json";
        [SerializeField]
        private float increasedPowerWhenUp = 1.75f;
        [SerializeField]
        private EnemySlot enemySlot;
        [SerializeField]
        private Dictionary<string, List<int>> actorLifeList = new Dictionary<string, List<int>>();
        [SerializeField]
        private Dictionary<string, List<int>> actorGivingScoreList = new Dictionary<string, List<int>>();
        /// <summary>
        /// A drop equal to this string makes SpawnObject request a random drop.
        /// </summary>
        private string nameOfRandom = "Item_Random";
        /// <summary>
        /// listOfEnemies and listOfTypesForEnemies are parallel: index i of one matches index i of
        /// the other, so entries must be added and removed together.
        /// </summary>
        private readonly List<ObjectActor> listOfEnemies = new List<ObjectActor>();
        private readonly List<string> listOfTypesForEnemies = new List<string>();

        private bool isInited = false;
        private int cnt = 0;
        static Dictionary<string, int> ps;
        void Start()
        {
        }

        /// <summary>
        /// Loads the leveling table on the first call only; the mode read then stays fixed for this
        /// spawner, since later calls return before LoadLifeData.
        /// </summary>
        private void Init()
        {
            if (isInited == true)
            {
                return;
            }

            isInited = true;
            LoadLifeData();
        }

        public void SetLifeOfObjects()
        {
            Init();

            // Walks every slot model of every enemy type and overwrites its Life and GivingScore
            // from the tables by matching Id; ids with no table entry keep their current values.
            foreach (var iter in enemySlot.EnemyInfoDictionary)
            {
                foreach (var iterSlotModel in iter.Value)
                {
                    // Life things
                    foreach (var iterLifeList in actorLifeList)
                    {
                        if (iterLifeList.Key.Equals(iterSlotModel.Id) == true)
                        {
                            // The list is indexed by ScoreModel.Stage. A single entry is used at
                            // every stage, and a stage inside the list reads that entry. Past the
                            // end, the last entry grows by increasedPowerWhenUp per extra stage
                            // and is floored. With [100, 200, 300] and factor 1.75, stage 1 gives
                            // 200, stage 3 gives 300 × 1.75 = 525, and stage 5 gives floor(300 ×
                            // 1.75³) = 1607.
                            var dataList = iterLifeList.Value;

                            if (dataList.Count == 0)
                            {
                                Debug.Log("EnemySpawner => Error: " + iterSlotModel + " is missing");
                            }
                            else if (dataList.Count == 1)
                            {
                                iterSlotModel.ActorModel.Life = dataList[0];
                            }
                            else if (ScoreController.Instance.ScoreModel.Stage < dataList.Count)
                            {
                                // 단계 처리를 할때 레벨에 따른 몬스터 강도 올릴 수 있음!!
                                // 아래는 이미 처리된다.
                                iterSlotModel.ActorModel.Life = dataList[ScoreController.Instance.ScoreModel.Stage];
                            }
                            else
                            {
                                // 값의 배수로 늘릴때
                                iterSlotModel.ActorModel.Life = Mathf.Floor(dataList[(dataList.Count - 1)] * Mathf.Pow(increasedPowerWhenUp, ScoreController.Instance.ScoreModel.Stage + 1 - dataList.Count));
                            }
                        }
                    }

                    // Score things
                    foreach (var iterPointList in actorGivingScoreList)
                    {
                        if (iterPointList.Key.Equals(iterSlotModel.Id) == true)
                        {
                            // Same stage rule as for Life above, applied to GivingScore.
                            var dataList = iterPointList.Value;

                            if (dataList.Count == 0)
                            {
                                Debug.Log("EnemySpawner => Error: " + iterSlotModel + " is missing");
                            }
                            else if (dataList.Count == 1)
                            {
                                iterSlotModel.ActorModel.GivingScore = dataList[0];
                            }
                            else if (ScoreController.Instance.ScoreModel.Stage < dataList.Count)
                            {
                                iterSlotModel.ActorModel.GivingScore = dataList[ScoreController.Instance.ScoreModel.Stage];
                            }
                            else
                            {
                                iterSlotModel.ActorModel.GivingScore = Mathf.Floor(dataList[(dataList.Count - 1)] * Mathf.Pow(increasedPowerWhenUp, ScoreController.Instance.ScoreModel.Stage + 1 - dataList.Count));
                            }
                        }
                    }
                }
            }
        }

        private void LoadLifeData()
        {
            string targetFile = levelingForNormalName;
            if (ModelManager.Instance.SettingStorage.hellModeActive == true)
            {
                targetFile = levelingForHellName;
            }
            // Blitz is checked last, so it wins when both Hell and Blitz are flagged.
            if (ModelManager.Instance.SettingStorage.BlitzModeActive == true)
            {
                targetFile = levelingForBlitzName;
            }
            string source = ResourceManager.Instance.LoadDataTextResource(targetFile, ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
            var hashTable = MiniJSON.jsonDecode(source) as Hashtable;

            // Every top-level key except "Target" is an actor id whose object must hold HP and
            // Score arrays.
            foreach (DictionaryEntry entry in hashTable)
            {
                var key = entry.Key as string;
                if (!key.Equals("Target"))
                {
                    var value = entry.Value as Hashtable;

                    var list = value["HP"] as ArrayList;
                    var lifeList = new List<int>();
                    foreach (var iter in list)
                    {
                        // Each number is unboxed as double before truncating to int, so 120.9
                        // becomes 120 and a non-double element throws InvalidCastException.
                        lifeList.Add((int)(double)iter);
                    }
                    list = value["Score"] as ArrayList;
                    var scoreList = new List<int>();
                    foreach (var iter in list)
                    {
                        scoreList.Add((int)(double)iter);
                    }

                    // Add throws on a duplicate key; the isInited guard keeps this from running
                    // twice on the same dictionaries.
                    actorLifeList.Add(key, lifeList);
                    actorGivingScoreList.Add(key, scoreList);
                }
            }
        }

        //타일 생성 시점에 버프 전의 체력을 넣어주는데,,, 타일은 버프와 관계 없이 알아서 생성되기 떄문에...
        //일단 체력을 다시 갱신하도록 수정... 아래 comment 참고
        public void SpawnObject(string type, string drop, float yPosition, float buoyancyYPosition)
        {
            Init(); // this might not be initialized yet since SpawnObject is being called before Awake sometimes..

            string typeOfActor = type;

            // These types are never spawned here; the method returns before creating anything.
            switch (typeOfActor)
            {
                case "Item_Jump":
                case "Enemy_Attack_Totem":
                case "Enemy_Barrier_Tall":
                case "Enemy_Combo_Buff":
                    return;
            }

            // A null actor means nothing was created, so it is neither tracked nor set up.
            var objectActor = ObjectController.Instance.AddObjectActor(typeOfActor);
            if (objectActor == null)
            {
                return;
            }

            listOfEnemies.Add(objectActor);
            listOfTypesForEnemies.Add(typeOfActor);

            float yPositionOffset = 0;
            var objectPhysics = objectActor.GetComponent<ObjectPhysics>();
            if (objectPhysics != null)
            {
                // Offset from the actor's pivot to its physics bottom centre, so that the bottom,
                // not the pivot, lands on yPosition.
                yPositionOffset = objectActor.transform.position.y - objectPhysics.BottomCenter.y;
            }
            float finalYPosition = yPosition + yPositionOffset + buoyancyYPosition;
            // Example: a pivot 1.2 above the bottom, yPosition 0 and buoyancy 0.5 give 1.7. If 0
            // is also TileController.BottomHeight, twice the buoyancy is added again, for 2.7.
            if (yPosition == TileController.Instance.BottomHeight)
            {
                finalYPosition += (2 * buoyancyYPosition);
            }

            objectActor.transform.position = new Vector3(objectActor.transform.position.x, finalYPosition, objectActor.transform.position.z);

            // Assign skins and support skin setting
            ApplyModel(typeOfActor, objectActor);

            // drop setting
            ActionAddItemActor[] actionList = objectActor.GetComponentsInChildren<ActionAddItemActor>();
            // An empty drop turns drop physics off, and only the exact nameOfRandom string marks a
            // random drop; the drop name is passed on as given either way.
            foreach (var iterAction in actionList)
            {
                bool physicsToBe = true;

                if (drop.Length == 0)
                {
                    physicsToBe = false;
                }

                bool randomTobe = false;
                if (drop.Equals(nameOfRandom) == true)
                {
                    randomTobe = true;
                }

                iterAction.SetDropItemInfo(physicsToBe, randomTobe, drop);
            }

            // 자라고 있는 적이라면...
            if (buoyancyYPosition != 0)
            {
                // Only interactive actors react to buoyancy; other actor types just keep the
                // raised position.
                var interactiveActor = objectActor as ObjectActorInteractive;
                if (interactiveActor != null)
                {
                    interactiveActor.OnNeedForBuoyancy();
                }
            }

            // HP Calc for HardMode
            if (ModelManager.Instance.SettingStorage.hellModeActive == true)
            {
                // The modes are checked in the order Hell, Story, Blitz, and only the first active
                // one rescales HP; otherwise the actor keeps the HP it was created with.
                SetHellModeEnemyHP(typeOfActor, objectActor);
            }
            else if (ModelManager.Instance.SettingStorage.StoryModeActive == true)
            {
                SetStoryModeEnemyHP(typeOfActor, objectActor);
            }
            else if (ModelManager.Instance.SettingStorage.BlitzModeActive == true)
            {
                SetBlitzModeEnemyHP(typeOfActor, objectActor, BlitzModeController.Instance.CurrentBlitzLevel);
            }
        }
        
        /// <summary>
        /// Re-rolls a random skin for every enemy spawned so far that still exists; destroyed
        /// ones are dropped from both lists.
        /// </summary>
        public void RefreshModelForEnemies()
        {
            // Walks backwards so RemoveAt does not shift entries not yet visited; a destroyed
            // Unity object compares equal to null.
            for (int i = listOfEnemies.Count - 1; i >= 0; i--)
            {
                if (listOfEnemies[i] == null)
                {
                    listOfEnemies.RemoveAt(i);
                    listOfTypesForEnemies.RemoveAt(i);
                    continue;
                }
                ApplyModel(listOfTypesForEnemies[i], listOfEnemies[i]);
            }
        }

        private void ApplyModel(string type, ObjectActor tmpObjectActor)
        {
            // Types without slot models keep their current skin.
            if (enemySlot.EnemyInfoDictionary.ContainsKey(type) == true)
            {
                List<SlotModel> inventory = enemySlot.EnemyInfoDictionary[type];

                // The int overload of Random.Range excludes the upper bound, so each index from 0
                // to Count − 1 is picked with equal chance.
                SlotModel tmpSlotModel = inventory[Random.Range(0, inventory.Count)];

                SlotToActor slotToActor = tmpObjectActor.GetComponent<SlotToActor>();
                if (slotToActor != null)
                {
                    slotToActor.ApplyModelInfo(tmpSlotModel);
                }
            }
        }

        private void SetHellModeEnemyHP(string type, ObjectActor actor)
        {
            //  Enemy only & 공중 몬스터 빼고
            if (actor.gameObject.layer == LayerMask.NameToLayer("Enemy"))
            {
                if (type.Equals("Enemy_Air") == false)
                {
                    // Truncates StagePlayTime / 5, giving one level per full 5 units of play time,
                    // and each level adds 90% of OriginalMaxHP. For example, 12.4 gives level 2,
                    // and 100 base HP becomes 100 + 100 × 0.9 × 2 = 280.
                    int playerLevel = (int)(ScoreController.Instance.StagePlayTime / 5f);

                    actor.MaxHP = actor.OriginalMaxHP + actor.OriginalMaxHP * 0.9f * playerLevel;
                    // CurrentHP and GivingScore both follow the new MaxHP, so the actor starts
                    // full and pays out its scaled HP.
                    actor.CurrentHP = actor.MaxHP;
                    actor.GivingScore = actor.MaxHP;
                }
            }
        }


        private void SetStoryModeEnemyHP(string type, ObjectActor actor)
        {
            //  Enemy only & 공중 몬스터 빼고
            if (actor.gameObject.layer == LayerMask.NameToLayer("Enemy"))
            {
                if (type.Equals("Enemy_Air") == false)
                {
                    var storyData = ModelManager.Instance.StoryStorage.SelectedStoryModel;
                    var multiplier = storyData.EnemyHpWeight;

                    // HP is the base value times the selected story's EnemyHpWeight, e.g. 100 ×
                    // 1.5 = 150; CurrentHP and GivingScore follow as in hell mode.
                    actor.MaxHP = actor.OriginalMaxHP * (float)multiplier;
                    actor.CurrentHP = actor.MaxHP;
                    actor.GivingScore = actor.MaxHP;
                }
            }
        }

        /// <summary>
        /// Uses the tables loaded by Init, which read the Blitz file only if Blitz mode was active
        /// at that first call.
        /// </summary>
        private void SetBlitzModeEnemyHP(string type, ObjectActor actor, int blitzLevel)
        {
            if (actor.gameObject.layer == LayerMask.NameToLayer("Enemy"))
            {
                if (type.Equals("Enemy_Air") == false)
                {
                    // blitzLevel indexes the lists directly and falls back to the first entry when
                    // a list is too short, e.g. [50, 80] at level 3 gives 50. Types absent from a
                    // table keep their MaxHP or GivingScore.
                    if (actorLifeList.ContainsKey(type))
                    {
                        if (actorLifeList[type].Count > blitzLevel)
                        {
                            actor.MaxHP = actorLifeList[type][blitzLevel];
                        }
                        else
                        {
                            actor.MaxHP = actorLifeList[type][0];
                        }
                    }
                    if (actorGivingScoreList.ContainsKey(type))
                    {
                        if (actorGivingScoreList[type].Count > blitzLevel)
                        {
                            actor.GivingScore = actorGivingScoreList[type][blitzLevel];
                        }
                        else
                        {
                            actor.GivingScore = actorGivingScoreList[type][0];
                        }
                    }


                    // Refilled after the lookup so the actor starts at full health even when MaxHP
                    // was left unchanged.
                    actor.CurrentHP = actor.MaxHP;
                }
            }
        }
    }
}
