/*
 * Pairs one actor with one weapon in a party slot and derives combat values from that pairing. A
 * weapon whose type equals the actor's prefer value counts as preferred. A weapon whose Id equals
 * the actor's best value counts as best. These two flags set the attack bonus and decide which
 * weapon options apply.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR {
    public class SlotModel : ModelBase {

		public string Id;
        

        public ActorModel ActorModel;
        public WeaponModel WeaponModel;
        
		public SlotModel() {
		}

        public float BonusAttack {
            get {
                // The bonus is a share of the combined attack. With actor 40 and weapon 60,
                // preferred and best gives 75, preferred only gives 50, best only gives 25, and
                // neither gives 0. A missing actor or weapon gives 0.
                if (this.WeaponModel != null && this.ActorModel != null) {
                    bool isPrefered = false;
                    bool isBest = false;

                    if (this.ActorModel.prefer == this.WeaponModel.type) {
                        isPrefered = true;
                    }

                    // An empty or null best never matches any weapon id.
                    if (this.ActorModel.best != string.Empty && this.ActorModel.best != null) {
                        if (this.WeaponModel.Id == this.ActorModel.best) {
                            isBest = true;
                        }
                    }


                    if (isPrefered && isBest) {
                        return (this.ActorModel.Attack + this.WeaponModel.Attack) * 0.75f;
                    }
                    else if (isPrefered && !isBest) {
                        return (this.ActorModel.Attack + this.WeaponModel.Attack) * 0.50f;
                    }
                    else if (!isPrefered && isBest) {
                        return (this.ActorModel.Attack + this.WeaponModel.Attack) * 0.25f;
                    }

                    return 0.0f;
                }

                return 0.0f;
            }
        }
        public List<string> ActiveOptionList {

            get {
                // Returns null when either model is missing. Returns a new empty list when the
                // weapon is not the preferred type, and otherwise whatever WeaponModel.OptionList
                // yields.
                if (this.WeaponModel != null && this.ActorModel != null) {
                    bool isPrefered = (this.ActorModel.prefer == this.WeaponModel.type);

                    if (isPrefered) {
                        return this.WeaponModel.OptionList;
                    }

                    return new List<string>();
                }

                return null;
            }
        }
        
        public bool IsMeleeAttack {

            get {
                // Follows the weapon's own setting. Without both models, it defaults to melee.
                if (this.WeaponModel != null && this.ActorModel != null) {
                    return this.WeaponModel.IsMeleeAttack;
                }

                return true;
            }
        }
    }
}
