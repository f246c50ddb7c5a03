/*
 * Holds snapshots of an actor's or weapon's level and stats. SetPrevious compares the snapshot
 * level with the model's current level. When the level rose, the model is flagged and keeps the
 * snapshot as its previous state; otherwise both the flag and the previous state are cleared.
 * Nothing changes while the inventory storage is not set.
 */
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using UnityEngine;

namespace Telreto.FxR
{
    public class TemporalActorInfo
    {
        public int Level;
        public float Speed;
        public float Attack;

        public TemporalActorInfo(int level, float speed, float attack)
        {
            Level = level;
            Speed = speed;
            Attack = attack;
        }

        public void SetPrevious(ActorModel actor)
        {
            if (ModelManager.Instance.InventoryStorage != null)
            {
                // Example: a snapshot at level 3 against an actor now at level 4 sets the flag,
                // while an equal or higher snapshot level clears it.
                if (Level < actor.Level)
                {
                    actor.ActorLevelChanged = true;
                    actor.PrevActorModel = this;
                }
                else
                {
                    actor.ActorLevelChanged = false;
                    actor.PrevActorModel = null;
                }
            }
        }
    }

    public class TemporalWeaponInfo
    {
        public int Level;
        public float Cooltime;
        public float Attack;

        public TemporalWeaponInfo(int level, float cooltime, float attack)
        {
            Level = level;
            Cooltime = cooltime;
            Attack = attack;
        }

        public void SetPrevious(WeaponModel weapon)
        {
            if (ModelManager.Instance.InventoryStorage != null)
            {
                if (Level < weapon.Level)
                {
                    weapon.WeaponLevelChanged = true;
                    weapon.PrevWeaponModel = this;
                }
                else
                {
                    weapon.WeaponLevelChanged = false;
                    weapon.PrevWeaponModel = null;
                }
            }
        }
    }
}
