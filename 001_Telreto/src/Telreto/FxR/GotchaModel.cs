/*
 * Describes one Gotcha result, which is an actor slot, a weapon or an item, and answers rank and
 * kind questions about it. GetRank prefers an explicit Rank and otherwise derives one from
 * GotchaType.
 */
namespace Telreto.FxR
{
    public class GotchaModel : ModelBase
    {
        public GotchaType GotchaType;
        public SlotModel SlotModel;
        public WeaponModel WeaponModel;
        public string Rank;
        public int InvenID;
        public string Grade;
        public int IndexOnBoard;

        public int Amount = 1;

        public string GetRank()
        {
            // An explicit Rank wins; the derived path reads SlotModel or WeaponModel, which must
            // be set for the ACTOR or WEAPON types.
            if ( this.Rank != null )
            {
                return this.Rank;
            }
            return GetRank( this.GotchaType );
        }

        string GetRank(GotchaType t)
        {
            switch (t)
            {
                case GotchaType.ACTOR:
                    return this.SlotModel.ActorModel.Rank;
                case GotchaType.WEAPON:
                    return this.WeaponModel.Rank;
                case GotchaType.ITEM_BERSERK:
                case GotchaType.ITEM_REVIVAL:
                    // Items are fixed at A, and every other non-actor, non-weapon type at C.
                    return "A";
                default:
                    return "C";
            }
        }

        /// <summary>
        /// Static counterpart for types with no model attached; actor and weapon get a marker
        /// string instead of a rank.
        /// </summary>
        public static string GetRankItem(GotchaType t)
        {
            switch (t)
            {
                case GotchaType.ACTOR:
                case GotchaType.WEAPON:
                    return "Use Only For Item";
                case GotchaType.ITEM_BERSERK:
                case GotchaType.ITEM_REVIVAL:
                    return "A";
                default:
                    return "C";
            }
        }

        public bool isItem()
        {
            return isItem(this.GotchaType);
        }

        public bool isItem(GotchaType type)
        {
            // Only berserk and revival count as items, and isActor likewise matches only ACTOR.
            if (type == GotchaType.ITEM_BERSERK ||
                type == GotchaType.ITEM_REVIVAL)
            {
                return true;
            }
            return false;
        }

        public bool isActor()
        {
            return isActor(this.GotchaType);
        }

        public bool isActor(GotchaType type)
        {
            if (type == GotchaType.ACTOR)
            {
                return true;
            }
            return false;
        }
    }
}
