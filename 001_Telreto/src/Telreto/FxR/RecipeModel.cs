/*
 * Describes one weapon upgrade recipe read from a flat Hashtable: weapon type, old and new rank, a
 * commission, and a list of ingredients. Init reads each optional field by key, then collects
 * numbered ingredient pairs until the numbering breaks. The fields carry SerializeField, so Unity
 * can store them even though they are private.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR {

	public class RecipeModel : ModelBase {

		/// <summary>
		/// Pairs an item id with the amount of it that the recipe needs.
		/// </summary>
		[System.Serializable]
        public class Ingredient {
			
			[SerializeField]
			string id;
            public string Id { 
                get { return this.id; }
                set { this.id = value; }
            }
			

			[SerializeField]
			int amount;
            public int Amount { 
                get { return this.amount; }
                set { this.amount = value; }
            }
        }

        [SerializeField]
        WeaponType type;
        [SerializeField]
        string oldRank = null;
        [SerializeField]
        string newRank = null;
        [SerializeField]
        CommissionType commission = default(CommissionType);
        [SerializeField]
        int commissionValue = default(int);
        [SerializeField]
        List<RecipeModel.Ingredient> ingredientList = new List<Ingredient>();



        public RecipeModel() {
        }

        public WeaponType Type {
            get { return type; }
        }

        public string OldRank {
            get { return oldRank; }
        }

        public string NewRank {
            get { return newRank; }
        }

        public CommissionType Commission {
            get { return commission; }
        }

        public int CommissionValue {
            get { return commissionValue; }
        }

        public List<RecipeModel.Ingredient> IngredientList {
            get { return ingredientList; }
        }


		public override void Init (Hashtable info) {

			// base.Init receives the same table before any of these fields are read.
			base.Init (info);

			int ingredientCount = 1;
			if (info != null) {
                if (info.ContainsKey("RecipeType")) {
                    this.type = EnumParser.Parse<WeaponType>(info["RecipeType"] as string, WeaponType.None);
                }

				if (info.ContainsKey ("OldRank")) {
					this.oldRank = info ["OldRank"] as string;
				}
				if (info.ContainsKey ("NewRank")) {
					this.newRank = info ["NewRank"] as string;
				}
				if (info.ContainsKey ("CommissionType")) {
					this.commission = EnumParser.Parse<CommissionType> (info ["CommissionType"] as string, CommissionType.None);
				}
				if (info.ContainsKey ("CommissionValue")) {
					// The number arrives as a boxed double and is truncated to int.
					this.commissionValue = (int)((double)info ["CommissionValue"]);
				}
				// Ingredients are numbered from 1 with no gaps. The loop reads IngredientID1,
				// IngredientID2 and so on, and stops at the first index whose id is missing or not
				// a string. Each id found needs a matching IngredientAmountN number, or the unbox
				// throws. Entries are appended, so a second Init call adds to the existing list.
				while (info [ "IngredientID" + ingredientCount.ToString ()] is string) {
					Ingredient newIngredient = new Ingredient ();
					newIngredient.Id = info [ "IngredientID" + ingredientCount.ToString ()] as string;
					newIngredient.Amount = (int)((double)info [ "IngredientAmount" + ingredientCount.ToString ()]);
					this.ingredientList.Add (newIngredient);
					ingredientCount++;
				}
			}

		}
	}
}
