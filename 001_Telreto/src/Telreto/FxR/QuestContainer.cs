/*
 * Parses one quest from a server Hashtable into typed data and decides whether its progress meets
 * its objectives. Objectives and additional conditions each map a QuestObjectiveType to a
 * QuestObjective that holds a comparison order and a target, and progress maps types to current
 * values. The constructor builds progress_check with one false flag per objective. CheckProgress
 * then sets each flag from CheckSucceed and reports whether all are true. GetStageRange and
 * IsContainStageDependObject read the additional Stage condition, and IsForIngame tells which
 * objective types are counted during play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Telreto.FxR
{
    public class QuestContainer
    {
        public enum QuestObjectOrder
        {
            Unknown = -1,
            More,
            Equal,
            Less
        }

        /// <summary>
        /// One comparison rule. order_type says whether a value must be at least, exactly, or at
        /// most TargetValue.
        /// </summary>
        public class QuestObjective
        {
            public QuestObjectOrder order_type;


            /// <summary>
            /// Filled from the "increasing" key of the objective data and exposed as
            /// DontResetAfterGameOver.
            /// </summary>
            bool isIncreasing = default(bool);
            public bool DontResetAfterGameOver {
                get { return isIncreasing; }
                set { isIncreasing = value; }
            }

            bool isInited = false;
            /// <summary>
            /// Created lazily by Init. Every accessor calls Init first, so TargetValue can be read
            /// or written at any time without a null check.
            /// </summary>
            SecureInt target_value = null;
            public int TargetValue {
                get {
                    Init();

                    return target_value.Value;
                }
                set { 
                    Init();

                    target_value.Value = value;
                }
            }

            public void UpdateTargetValue() {
                Init();

                target_value.Update();
            }

            private void Init() {
                // Either flag means the wrapper already exists, so it is created once and later
                // calls keep the stored value.
                if (isInited || target_value != null) {
                    return;
                }

                this.target_value = new SecureInt(0);
                this.isInited = true;
            }



            public QuestObjective(string order_type, int target_value, bool isIncreasing)
            {
                // An order string that does not parse gives Unknown, which CheckSucceed treats as
                // never met.
                this.order_type = EnumParser.Parse<QuestObjectOrder>(order_type, QuestObjectOrder.Unknown);
                this.TargetValue = target_value;

                this.DontResetAfterGameOver = isIncreasing;
            }


            public override string ToString()
            {
                return string.Format("[QuestObject Type : "+order_type.ToString()+", Value : "+TargetValue.ToString()+"]");
            }
        }

        string quest_id = null;
        string description = null;
        QuestStorage.QuestType type = default(QuestStorage.QuestType);
        int difficulty = default(int);
        int quest_seriality = default(int);
        
        bool progress_completed = default(bool);
        bool succeed = default(bool);
        bool activated = default(bool);

        Dictionary<AwardTypeEnum, string> rewards = new Dictionary<AwardTypeEnum, string>();
        Dictionary<QuestObjectiveType, QuestObjective> objective = new Dictionary<QuestObjectiveType, QuestObjective>();
        Dictionary<QuestObjectiveType, QuestObjective> additional = new Dictionary<QuestObjectiveType, QuestObjective>();
        Dictionary<QuestObjectiveType, SecureInt> progress = new Dictionary<QuestObjectiveType, SecureInt>();
        Dictionary<QuestObjectiveType, bool> progress_check = new Dictionary<QuestObjectiveType, bool>();


        /// <summary>
        /// Raw due_date number from the data, kept as a double; it stays 0 when the key is absent.
        /// </summary>
        public double timeStampDuedate;


        public QuestContainer(Hashtable data)
        {
            // A null table leaves every field at its initial value: empty dictionaries, null id
            // and description, and false flags.
            if (data == null) {
                return;
            }


            // 퀘스트 아이디
            if (data["id"] != null) {
                this.quest_id = data["id"] as string;
            }

            // 퀘스트 타입
            if (data["type"] != null) {
                this.type = EnumParser.Parse(data["type"] as string, QuestStorage.QuestType.Daily);
            }

            // 퀘스트 난이도
            if (data["difficulty"] != null) {
                // difficulty arrives as a boxed double and is truncated to int.
                this.difficulty = (int)((double)data["difficulty"]);
            }

            // 보상
            if (data["reward"] != null) {
                // The helpers return null when the value is not a Hashtable, so rewards,
                // objective, additional or progress can end up null rather than empty.
                this.rewards = GetQuestRewards(data["reward"] as Hashtable);
            }

            // 옵젝
            if (data["objective"] != null) {
                this.objective = GetQuestObjects(data["objective"] as Hashtable);
            }

            // 설명
            if (data["description"] != null) {
                this.description = data["description"] as string;
            }

            // 진행도
            if (data["progress"] != null) {
                this.progress = GetQuestProgress(data["progress"] as Hashtable);
            }

            // 성공여부
            if (data["succeed"] != null) {
                this.succeed = (bool)data["succeed"];
            }

            // 활성화 여부
            if (data["activated"] != null) {
                this.activated = (bool)data["activated"];
            }

            // 마감기한
            if (data["due_date"] != null) {
                this.timeStampDuedate = (double)data["due_date"];
            }

            // 추가조건
            if (data["additional"] != null) {
                this.additional = GetQuestObjects(data["additional"] as Hashtable);
            }

            // Adds one false flag per objective. CheckProgress only updates existing keys, so
            // progress for a type without an objective is ignored.
            if (this.objective != null) {
                foreach (KeyValuePair<QuestObjectiveType, QuestObjective> keypair in objective) {
                    this.progress_check.Add(keypair.Key, false);
                }
            }

            // Computed once here and not recomputed automatically. Later changes reach it only
            // through the public setter.
            this.ProgressCompleted = this.CheckProgress(this.progress);
        }


        public string Quest_id {
            get { return quest_id; }
        }

        public string Description {
            get { return description; }
        }

        public QuestStorage.QuestType Type {
            get { return type; }
        }

        public int Difficulty {
            get { return difficulty; }
        }

        public Dictionary<AwardTypeEnum, string> Rewards {
            get { return rewards; }
        }

        public Dictionary<QuestObjectiveType, QuestObjective> Objective {
            get { return objective; }
        }

        public Dictionary<QuestObjectiveType, QuestObjective> Additional {
            get { return additional; }
        }

        public Dictionary<QuestObjectiveType, SecureInt> QuestProgress {
            get { return this.progress; }
        }

        public bool ProgressCompleted {
            get { return progress_completed; }
            set { progress_completed = value; }
        }

        public bool QuestSucceed {
            get {return succeed; }
        }

        public bool QuestActivated {
            get { return activated; }
        }


        #region === Quest Core logic ===

        /// <summary>
        /// Sets the stored flags from the given progress and returns true when every flag is true.
        /// Flags keep their earlier result for types missing from questProgress. With no
        /// objectives, All over an empty set returns true. Example: objectives Kills More 10 and
        /// Jumped More 5, with progress Kills 12 only, give flags true and false, so the result is
        /// false.
        /// </summary>
        public bool CheckProgress(Dictionary<QuestObjectiveType, SecureInt> questProgress)
        {
            foreach (QuestObjectiveType progress_type in questProgress.Keys)
            {
                if (this.progress_check.ContainsKey(progress_type))
                    progress_check[progress_type] = this.CheckSucceed(progress_type, questProgress[progress_type].Value);
            }

            if (progress_check != null || progress_check.Count > 0) {
                return progress_check.Values.All(val=> {
                    bool _true = true;
                    return val == _true;
                });
            }

            return false;
        }

        /// <summary>
        /// Uses the quest's own stored progress. A type with no progress entry counts as not met.
        /// </summary>
        bool CheckSucceed(QuestObjectiveType type)
        {
            if (this.QuestProgress.ContainsKey(type))
                return CheckSucceed(type, QuestProgress[type].Value);
            else
                return false;
        }

        public bool CheckSucceed(QuestObjectiveType type, int value)
        {
            return CheckSucceed(type, this.objective, value);
        }
        public bool CheckAdditionalSucceed(QuestObjectiveType type, int value)
        {
            return CheckSucceed(type, this.additional, value);
        }
        /// <summary>
        /// Example: More with target 100 passes for 100 or 120, Less with target 3 passes for any
        /// value up to 3, and Equal needs exactly the target. A type absent from the dictionary, or
        /// an Unknown order, returns false.
        /// </summary>
        bool CheckSucceed(QuestObjectiveType type, Dictionary<QuestObjectiveType, QuestObjective> questObject, int value)
        {
            if (questObject.ContainsKey(type))
            {
                int target_value = questObject[type].TargetValue;

                switch (questObject[type].order_type)
                {
                    case QuestObjectOrder.Equal:
                        return value == target_value;

                    case QuestObjectOrder.Less:
                        return value <= target_value;

                    case QuestObjectOrder.More:
                        return value >= target_value;
                }
            }

            return false;
        }





        /// <summary>
        /// Each key is parsed to AwardTypeEnum with None as the fallback. Add throws if two keys
        /// parse to the same value, such as two names that fall back to None.
        /// </summary>
        Dictionary<AwardTypeEnum, string> GetQuestRewards(Hashtable rewardHash) {

            Dictionary<AwardTypeEnum, string> rewardHashHash = new Dictionary<AwardTypeEnum, string>();

            if (rewardHash != null) {
                foreach (string rewardkey in rewardHash.Keys) {
                    rewardHashHash.Add(EnumParser.Parse(rewardkey, AwardTypeEnum.None), rewardHash[rewardkey] as string);
                }

                return rewardHashHash;
            }
            else {
                return null;
            }

        }

        /// <summary>
        /// Missing order, value or increasing fields default to empty text, 0 and false. An entry
        /// that is not a Hashtable gets all three defaults.
        /// </summary>
        Dictionary<QuestObjectiveType, QuestObjective> GetQuestObjects(Hashtable questObjectHash) {

            Dictionary<QuestObjectiveType, QuestObjective> questObjects = new Dictionary<QuestObjectiveType, QuestObjective>();

            if (questObjectHash != null) {

                foreach (string objectKey in questObjectHash.Keys) {

                    string order = string.Empty;
                    int value = 0;
                    bool isContinuity = false;

                    Hashtable objective_value = questObjectHash[objectKey] as Hashtable;
                    if (objective_value != null) {

                        if (objective_value["order"] != null) {
                            order = objective_value["order"] as string;
                        }
                        if (objective_value["value"] != null) {
                            value = (int)((double)objective_value["value"]);
                        }
                        if (objective_value["increasing"] != null) {
                            isContinuity = (bool)objective_value["increasing"];
                        }
                    }

                    // Unknown objective names all map to Unknown, so a later unknown key replaces
                    // the earlier one.
                    questObjects[EnumParser.Parse(objectKey, QuestObjectiveType.Unknown)] = new QuestObjective(order, value, isContinuity);
                }

                return questObjects;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Each entry must be a Hashtable whose "value" is a boxed double, or the cast throws. Keys
        /// that parse to the same type keep the last one read.
        /// </summary>
        Dictionary<QuestObjectiveType, SecureInt> GetQuestProgress(Hashtable questProgressHash) {

            Dictionary<QuestObjectiveType, SecureInt> questProgrssList = new Dictionary<QuestObjectiveType, SecureInt>();

            if (questProgressHash != null) {

                foreach (string progressKey in questProgressHash.Keys) {
                    QuestObjectiveType type = EnumParser.Parse(progressKey, QuestObjectiveType.Unknown);
                    int value = (int)((double)(questProgressHash[progressKey] as Hashtable)["value"]);
                    SecureInt securedValue = new SecureInt(value);

                    if (questProgrssList.ContainsKey(type)) {
                        questProgrssList[type] = securedValue;
                    }
                    else {
                        questProgrssList.Add(type, securedValue);
                    }

                }

                return questProgrssList;
            }
            else {
                return null;
            }
        }


        #endregion


        /// <summary>
        /// Narrows the stage window from the extra Stage condition. With end 5: Equal 3 gives
        /// 3..3, More 3 gives 3..5, Less 3 gives 0..3. Returns false and 0..end when there
        /// is no stage condition.
        /// </summary>
        public bool GetStageRange(int end, out int startStage, out int endStage)
        {
            startStage = 0;
            endStage = end;

            // An additional Stage condition with Unknown order still returns true and leaves the
            // window at 0..end.
            if (this.additional.ContainsKey(QuestObjectiveType.Stage))
            {
                QuestObjective stage_additional = this.additional[QuestObjectiveType.Stage];
                int stageValue = stage_additional.TargetValue;

                switch (stage_additional.order_type)
                {
                    case QuestObjectOrder.Equal:
                        startStage = stageValue;
                        // Only the end is capped. With end 5 and Equal 7, the result is start 7
                        // and end 5.
                        endStage = (stageValue > end) ? end : stageValue;
                        break;

                    case QuestObjectOrder.More:
                        startStage = stageValue;
                        endStage = end;
                        break;

                    case QuestObjectOrder.Less:
                        startStage = 0;
                        endStage = (stageValue > end) ? end : stageValue;
                        break;
                }

                return true;
            }

            return false;
        }
        /// <summary>
        /// True only for an activated quest that has not succeeded yet and that carries an
        /// additional Stage condition.
        /// </summary>
        public bool IsContainStageDependObject()
        {
            if (this.QuestActivated && !this.QuestSucceed)
            {
                if (this.additional.ContainsKey(QuestObjectiveType.Stage))
                    return true;

                return false;
            }

            return false;
        }


        /// <summary>
        /// Any type not listed, such as Stage, DropItem or the Used_ types, returns false.
        /// </summary>
        public static bool IsForIngame(QuestObjectiveType type)
        {
            switch(type)
            {
                case QuestObjectiveType.Score:
                case QuestObjectiveType.Score_kill:
                case QuestObjectiveType.Money:
                case QuestObjectiveType.Distance:
                case QuestObjectiveType.Combo:
                case QuestObjectiveType.Kills:
                case QuestObjectiveType.Jumped:
                case QuestObjectiveType.Double_jumped:
                case QuestObjectiveType.Last_stage:
                case QuestObjectiveType.Destroyed_Minion:
                case QuestObjectiveType.Destroyed_Slime:
                case QuestObjectiveType.Destroyed_Multileg:
                case QuestObjectiveType.Destroyed_Champion:
                case QuestObjectiveType.Destroyed_Air:
                case QuestObjectiveType.Destroyed_Barrier:
                case QuestObjectiveType.Destroyed_Box:
                case QuestObjectiveType.Destroyed_Bat:
                    return true;
            }
            return false;
        }
    }
}
