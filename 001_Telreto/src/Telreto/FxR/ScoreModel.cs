/*
 * Tracks one run's statistics, each kept in a SecureInt, SecureLong or SecureFloat wrapper behind
 * a plain int, long or float property. Each time Stage is assigned, and again on AddLast, the
 * model records a LockedScoreModel snapshot of the running counters into cumulatedScore. The
 * counters are cumulative, so GetStageValue reads the totals at one snapshot and GetRangedValue
 * subtracts two snapshots to get what happened within a window of stages. Update walks every
 * wrapper so all of them are refreshed together.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

namespace Telreto.FxR {
    public class ScoreModel : ModelBase {

		[SerializeField]
		SecureInt stage = new SecureInt(0);
        /// <summary>
        /// The snapshot is taken after the new stage is stored, so snapshot i holds the totals at
        /// the i-th assignment. Assigning the same stage twice still adds a snapshot. When the list
        /// is absent, no snapshot is recorded.
        /// </summary>
        public int Stage {
            get { return this.stage.Value;  }
			set {
				this.stage.Value = value;
                if (cumulatedScore != null) {
                    this.cumulatedScore.Add(new LockedScoreModel(this));
                }
			}
        }

        public long TotalScore {
            // Example: Score 5000, MaxCombo 12 and Distance 340.7 give 5000 + 1200 + 340 = 6540,
            // because the cast truncates the float.
            get { return Score + (MaxCombo * 100L) + (long)Distance; }
        }

		[SerializeField]
        SecureInt alive = new SecureInt(4);
        public int Alive {
            get { return this.alive.Value;  }
			set {
				this.alive.Value = value;
			}
        }
		
		[SerializeField]
        SecureInt dropItemCount = new SecureInt(0);
        public int DropItemCount {
            get { return this.dropItemCount.Value;  }
			set {
				this.dropItemCount.Value = value;
			}
        }	

		[SerializeField]
        SecureInt golds = new SecureInt(0);
        public int Golds {
            get { return this.golds.Value;  }
			set {
				this.golds.Value = value;
			}
        }	

		[SerializeField]
        SecureInt kills = new SecureInt(0);
        public int Kills {
            get { return this.kills.Value;  }
			set {
				this.kills.Value = value;
			}
        }

		[SerializeField]
        SecureLong score = new SecureLong(0);
        public long Score {
            get { return this.score.Value;  }
			set {
				this.score.Value = value;
			}
        }

        [SerializeField]
        SecureLong target = new SecureLong(0);
        public long Target {
            get { return this.target.Value; }
            set { this.target.Value = value; }
        }

		[SerializeField]
        SecureFloat distance = new SecureFloat(0.0f);
        public float Distance {
            get { return this.distance.Value;  }
			set {
				this.distance.Value = value;
			}
        }

		[SerializeField]
        SecureInt combo = new SecureInt(0);
        public int Combo {
            get { return this.combo.Value;  }
			set {
				this.combo.Value = value;
			}
        }	

		[SerializeField]
        SecureInt maxCombo = new SecureInt(0);
        public int MaxCombo {
            get { return this.maxCombo.Value;  }
			set {
				this.maxCombo.Value = value;
			}
        }
		
		[SerializeField]
        SecureInt damageGiven = new SecureInt(0);
        public int DamageGiven {
            get { return this.damageGiven.Value; }
            set { this.damageGiven.Value = value; }
        }


		[SerializeField]
        SecureInt berserkUse = new SecureInt(0);
        public int BerserkUse {
            get { return this.berserkUse.Value;  }
			set {
				this.berserkUse.Value = value;
			}
        }	
		
		[SerializeField]
        SecureInt revivalUse = new SecureInt(0);
        public int RevivalUse {
            get { return this.revivalUse.Value;  }
			set {
				this.revivalUse.Value = value;
			}
        }	
		
		[SerializeField]
        SecureInt moneyUse = new SecureInt(0);
        public int MoneyUse {
            get { return this.moneyUse.Value;  }
			set {
				this.moneyUse.Value = value;
			}
        }		
		
		[SerializeField]
        SecureInt jumped = new SecureInt(0);
        public int Jumped {
            get { return this.jumped.Value;  }
			set {
				this.jumped.Value = value;
			}
        }	
		
		[SerializeField]
        SecureInt doubleJumped = new SecureInt(0);
        public int DoubleJumped {
            get { return this.doubleJumped.Value;  }
			set {
				this.doubleJumped.Value = value;
			}
        }	
		

		
		[SerializeField]
        SecureInt crashedMinion = new SecureInt(0);
        public int DestroyedMinion {
            get { return this.crashedMinion.Value;  }
			set {
				this.crashedMinion.Value = value;
			}
        }	
		
		[SerializeField]
        SecureInt crashedSlime = new SecureInt(0);
        public int DestroyedSlime {
            get { return this.crashedSlime.Value;  }
			set {
				this.crashedSlime.Value = value;
			}
        }	
		
		[SerializeField]
        SecureInt crashedMultileg = new SecureInt(0);
        public int DestroyedMultileg {
            get { return this.crashedMultileg.Value;  }
			set {
				this.crashedMultileg.Value = value;
			}
        }	
		
		[SerializeField]
        SecureInt crashedChampion = new SecureInt(0);
        public int DestroyedChampion {
            get { return this.crashedChampion.Value;  }
			set {
				this.crashedChampion.Value = value;
			}
        }	
		
		[SerializeField]
        SecureInt crashedAir = new SecureInt(0);
        public int DestroyedAir {
            get { return this.crashedAir.Value;  }
			set {
				this.crashedAir.Value = value;
			}
        }			
		
		[SerializeField]
        SecureInt crashedBat = new SecureInt(0);
        public int DestroyedBat {
            get { return this.crashedBat.Value;  }
			set {
				this.crashedBat.Value = value;
			}
        }	
		
		[SerializeField]
        SecureInt crashedBarrier = new SecureInt(0);
        public int DestroyedBarrier {
            get { return this.crashedBarrier.Value;  }
			set {
				this.crashedBarrier.Value = value;
			}
        }	
		
		[SerializeField]
        SecureInt crashedBox = new SecureInt(0);
        public int DestroyedBox {
            get { return this.crashedBox.Value;  }
			set {
				this.crashedBox.Value = value;
			}
        }


        /// <summary>
        /// A frozen copy of the counters at one moment. The values are stored as ints keyed by
        /// objective type, so range queries can ask for a value by type.
        /// </summary>
        [System.Serializable]
        private class LockedScoreModel {

            Dictionary<QuestObjectiveType, SecureInt> ValueStorage = new Dictionary<QuestObjectiveType, SecureInt>();

            public LockedScoreModel(ScoreModel scoreModel) {

                // Combo, MaxCombo, DamageGiven, Target and Alive are not captured, so
                // GetTargetValue returns 0 for any type not added here.
                ValueStorage.Add(QuestObjectiveType.Used_berserk, SecuredValue(scoreModel.BerserkUse));
                ValueStorage.Add(QuestObjectiveType.Destroyed_Barrier, SecuredValue(scoreModel.DestroyedBarrier));
                // Distance goes through the float overload and is truncated, so 123.9 is stored as
                // 123.
                ValueStorage.Add(QuestObjectiveType.Distance, SecuredValue(scoreModel.Distance));
                ValueStorage.Add(QuestObjectiveType.Double_jumped, SecuredValue(scoreModel.DoubleJumped));
                ValueStorage.Add(QuestObjectiveType.Money, SecuredValue(scoreModel.Golds));
                ValueStorage.Add(QuestObjectiveType.Jumped, SecuredValue(scoreModel.Jumped));
                ValueStorage.Add(QuestObjectiveType.Kills, SecuredValue(scoreModel.Kills));
                ValueStorage.Add(QuestObjectiveType.Used_ruby, SecuredValue(scoreModel.MoneyUse));
                ValueStorage.Add(QuestObjectiveType.Used_revival, SecuredValue(scoreModel.RevivalUse));
                // Score is a long. A long converts implicitly to float but not to int, so it binds
                // to the float overload and is then truncated to int. It is stored under
                // Score_kill.
                ValueStorage.Add(QuestObjectiveType.Score_kill, SecuredValue(scoreModel.Score));
                ValueStorage.Add(QuestObjectiveType.Stage, SecuredValue(scoreModel.Stage));
                ValueStorage.Add(QuestObjectiveType.Destroyed_Air, SecuredValue(scoreModel.DestroyedAir));
                ValueStorage.Add(QuestObjectiveType.Destroyed_Bat, SecuredValue(scoreModel.DestroyedBat));
                ValueStorage.Add(QuestObjectiveType.Destroyed_Box, SecuredValue(scoreModel.DestroyedBox));
                ValueStorage.Add(QuestObjectiveType.Destroyed_Champion, SecuredValue(scoreModel.DestroyedChampion));
                ValueStorage.Add(QuestObjectiveType.Destroyed_Minion, SecuredValue(scoreModel.DestroyedMinion));
                ValueStorage.Add(QuestObjectiveType.Destroyed_Multileg, SecuredValue(scoreModel.DestroyedMultileg));
                ValueStorage.Add(QuestObjectiveType.Destroyed_Slime, SecuredValue(scoreModel.DestroyedSlime));
                ValueStorage.Add(QuestObjectiveType.DropItem, SecuredValue(scoreModel.DropItemCount));
            }

            public int GetTargetValue(QuestObjectiveType type) {

                if (ValueStorage.ContainsKey(type)) {
                    var value = ValueStorage[type];
                    return this.GetValue(value);
                }

                return 0;
            }

            private int GetValue(SecureInt value) {
                return value.Value;
            }

            private SecureInt SecuredValue(int value) {
                return new SecureInt(value);
            }

            private SecureInt SecuredValue(float value) {
                int intValue = (int)value;
                return this.SecuredValue(intValue);
            }
        }

        /// <summary>
        /// Holds the snapshots in the order they were taken. GetStageValue and GetRangedValue treat
        /// these indexes as stages.
        /// </summary>
        List<LockedScoreModel> cumulatedScore = new List<LockedScoreModel>();


        /// <summary>
        /// A counter added to this model must also be added here to be refreshed with the rest.
        /// </summary>
        void Update() {
            this.stage.Update();
            this.alive.Update();
            this.dropItemCount.Update();
            this.golds.Update();
            this.kills.Update();
            this.score.Update();
            this.target.Update();
            this.distance.Update();
            this.combo.Update();
            this.maxCombo.Update();
            this.damageGiven.Update();
            this.berserkUse.Update();
            this.revivalUse.Update();
            this.moneyUse.Update();
            this.jumped.Update();
            this.doubleJumped.Update();
            this.crashedMinion.Update();
            this.crashedSlime.Update();
            this.crashedMultileg.Update();
            this.crashedChampion.Update();
            this.crashedAir.Update();
            this.crashedBat.Update();
            this.crashedBarrier.Update();
            this.crashedBox.Update();
        }

        public int GetStageValue(QuestObjectiveType type, int stage) {

            // A negative index, or one past the last snapshot, gives 0.
            if (stage >= this.cumulatedScore.Count || stage < 0) {
                return 0;
            }

            return this.cumulatedScore[stage].GetTargetValue(type);
        }

        public int GetRangedValue(QuestObjectiveType type, int startStage, int endStage) {

            // Example: Kills snapshots 4, 10, 18 and 25 at indexes 0 to 3. The range 2..3 gives 25
            // - 10 = 15, and the range 0..3 gives 25 because nothing precedes index 0. A negative
            // start or an end past the last snapshot gives 0.
            if (startStage < 0 || endStage >= this.cumulatedScore.Count) {
                return 0;
            }

            int answer = 0;

            int previousStage = startStage;
            if (previousStage <= 0) {
                answer = this.GetStageValue(type, endStage);
            }
            else {
                answer = this.GetStageValue(type, endStage) - this.GetStageValue(type, previousStage-1);
            }

            return answer;
        }


        public float time = 0.0f;

        public float totalPlayTime = 0.0f;

        /// <summary>
        /// Adds a closing snapshot without changing Stage, so the last stage's counters can also be
        /// read as a range.
        /// </summary>
        public void AddLast() {
            this.cumulatedScore.Add(new LockedScoreModel(this));
        }

        public int previousStageGolds;
        public float previousStageDistance;

    }
}
