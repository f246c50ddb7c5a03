/*
 * Collects static comparison functions of the Comparison<T> shape for the game's list sorts. Each
 * returns a negative, zero or positive value for two items of one kind. Multi-key sorters compute
 * each key's comparison and pass them all to MultiCompare, where the first nonzero result decides.
 * Ties fall back to ifZero, which uses the inventory key, or the user id for friends. Rank order
 * comes from the rank data storage's sort order and counts as a tie when that storage is absent.
 * Friend sorters add group weights through GetVal, so some friends land ahead of or behind the
 * rest.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Telreto.FxR
{
    public class Sorters
    {
        #region Private
        /// <summary>
        /// Returns the storage's sort order for the rank. When no storage exists, every rank gets
        /// 0.
        /// </summary>
        private static int RankToInt(string rank)
        {
            var rankDataStorage = ModelManager.Instance.RankDataStorage;
            if (rankDataStorage != null)
            {
                return rankDataStorage.GetSortOrder(rank);
            }
            return 0;
        }

        /// <summary>
        /// 정렬과 관련한 비교로직에서 다수의 비교값을 비교하여 우선순위에 따른 결과를 반환한다.
        /// 가장 먼저 있는 비교값의 우선순위가 높다
        /// </summary>
        private static int MultiCompare(params int[] compares)
        {
            // Every argument is evaluated before the call, so all keys are computed even when the
            // first one decides. FirstOrDefault yields 0 when all are zero. For example, (0, -1,
            // 1) gives -1.
            return compares.FirstOrDefault(compare => compare != 0);
        }

        /// <summary>
        /// 두 Rank의 값을 int형으로 비교한다.
        /// </summary>
        public static int RankCompare(string a, string b)
        {
            var rankDataStorage = ModelManager.Instance.RankDataStorage;
            if (rankDataStorage != null)
            {
                var aSortOrder = rankDataStorage.GetSortOrder(a);
                var bSortOrder = rankDataStorage.GetSortOrder(b);
                // Reduces the sort order difference to 1, 0 or -1. For example, orders 5 and 3
                // give 1.
                if (aSortOrder - bSortOrder > 0)
                    return 1;
                else if (aSortOrder == bSortOrder)
                    return 0;
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// 두 float형을 비교한다.
        /// </summary>
        private static int FloatCompare(float a, float b)
        {
            if (a - b > 0)
                return 1;
            else if (a == b)
                return 0;
            return -1;
        }

        /// <summary>
        /// 두 string형을 비교한다. (strcmp와 같음)
        /// </summary>
        private static int StringCompare(string a, string b)
        {
            // Culture-sensitive string comparison. A null a throws, while a null b makes any
            // non-null a compare greater.
            return a.CompareTo(b);
        }
        #endregion

        #region Sort functions
        // Gacha
        public static int GotchaBoardSortByIndex(Telreto.FxR.GUI.GotchaBoardController a, Telreto.FxR.GUI.GotchaBoardController b)
        {
            // Ascending by board index, computed by subtraction.
            return a.BoardIndex - b.BoardIndex;
        }

        // Shop
        /// <summary>
        /// 보유토큰 기준
        /// </summary>
        public static int ShopProductSortByAmount(ShopStorage.ProductInfo a, ShopStorage.ProductInfo b)
        {
            var aAmount = a.Amount;
            var bAmount = b.Amount;
            return aAmount - bAmount;
        }

        /// <summary>
        /// 길이 기준 정렬, 값이 같은 경우 Compare
        /// </summary>
        public static int SortByLength(string p, string q)
        {
            // Shorter strings come first, and equal lengths fall back to CompareTo. So "b"
            // precedes "aa", and "ab" precedes "ac".
            if (p.Length > q.Length)
                return 1;
            else if (p.Length == q.Length)
                return p.CompareTo(q);
            return -1;
        }

        // Message
        public static int MessageSortByCount(Transform a, Transform b)
        {
            var ma = a.GetComponent<Telreto.FxR.GUI.MessageItemController>();
            var mb = b.GetComponent<Telreto.FxR.GUI.MessageItemController>();
            if (ma.Count > mb.Count)
                return 1;
            else if (ma.Count == mb.Count)
                return 0;
            return -1;
        }

        // Invite
        public static int InviteSortByCount(Transform a, Transform b)
        {
            var ma = a.GetComponent<Telreto.FxR.GUI.InviteItemController>();
            var mb = b.GetComponent<Telreto.FxR.GUI.InviteItemController>();
            if (ma.Count > mb.Count)
                return 1;
            else if (ma.Count == mb.Count)
                return 0;
            return -1;
        }

        // Inventory
        public static class InventorySorters
        {
            /// <summary>
            /// 공격력순 정렬
            /// </summary>
            public static int SortByAttack(ModelBase b, ModelBase a)
            {
                // The parameters are declared as (b, a), so a is the second item. Comparing a's
                // attack to b's puts higher attack first, so 80 comes before 50; after that come
                // higher rank and then greater id. The runtime type of the second item selects the
                // branch, and both items must share it. A full tie goes to SortByKey(second,
                // first), which puts the lower inventory key first, the reverse of the other
                // inventory sorters.
                if (a.GetType() == typeof(ActorModel))
                    return ifZero(a, b, MultiCompare(FloatCompare((a as ActorModel).Attack, (b as ActorModel).Attack), RankCompare((a as ActorModel).Rank, (b as ActorModel).Rank), StringCompare((a as ActorModel).Id, (b as ActorModel).Id)));
                else if (a.GetType() == typeof(WeaponModel))
                    return ifZero(a, b, MultiCompare(FloatCompare((a as WeaponModel).Attack, (b as WeaponModel).Attack), RankCompare((a as WeaponModel).Rank, (b as WeaponModel).Rank), StringCompare((a as WeaponModel).Id, (b as WeaponModel).Id)));
                return 0;
            }
            /// <summary>
            /// 속도순 정렬
            /// </summary>
            public static int SortBySpeed(ModelBase a, ModelBase b)
            {
                // Actors sort by higher speed first and weapons by shorter cooltime first. Both
                // then prefer higher rank and greater id, with the higher inventory key as the
                // last tie-break.
                if (a.GetType() == typeof(ActorModel))
                    return ifZero(a, b, MultiCompare(FloatCompare((b as ActorModel).Speed, (a as ActorModel).Speed), RankCompare((b as ActorModel).Rank, (a as ActorModel).Rank), StringCompare((b as ActorModel).Id, (a as ActorModel).Id)));
                else if (a.GetType() == typeof(WeaponModel))
                    return ifZero(a, b, MultiCompare(FloatCompare((a as WeaponModel).Cooltime, (b as WeaponModel).Cooltime), RankCompare((b as WeaponModel).Rank, (a as WeaponModel).Rank), StringCompare((b as WeaponModel).Id, (a as WeaponModel).Id)));
                return 0;
            }
            /// <summary>
            /// 획득순 정렬
            /// </summary>
            public static int SortByKey(ModelBase a, ModelBase b)
            {
                // Descending by the numeric inventory key: keys "12" and "7" give 7 - 12 = -5, so
                // "12" comes first. A key that is not an integer makes int.Parse throw.
                if (a.GetType() == typeof(ActorModel))
                    return int.Parse((b as ActorModel).InventoryKey) - int.Parse((a as ActorModel).InventoryKey);
                else if (a.GetType() == typeof(WeaponModel))
                    return int.Parse((b as WeaponModel).InventoryKey) - int.Parse((a as WeaponModel).InventoryKey);
                return 0;
            }
            /// <summary>
            /// Rank순 정렬
            /// </summary>
            public static int SortByRank(ModelBase a, ModelBase b)
            {
                // Higher rank first, then greater id. Actors also compare level, higher first.
                if (a.GetType() == typeof(ActorModel))
                    return ifZero(a, b, MultiCompare(RankCompare((b as ActorModel).Rank, (a as ActorModel).Rank), StringCompare((b as ActorModel).Id, (a as ActorModel).Id), FloatCompare((b as ActorModel).Level, (a as ActorModel).Level)));
                else if (a.GetType() == typeof(WeaponModel))
                    return ifZero(a, b, MultiCompare(RankCompare((b as WeaponModel).Rank, (a as WeaponModel).Rank), StringCompare((b as WeaponModel).Id, (a as WeaponModel).Id)));
                return 0;
            }

            /// <summary>
            /// 합성 재료용 Rank 정렬
            /// </summary>
            public static int SortByRankForForge(IngredientModel a, IngredientModel b)
            {
                // No type check here: higher rank, then smaller id, higher level and smaller
                // MaxExp.
                return ifZero(a, b, MultiCompare(RankCompare(b.Rank, a.Rank), StringCompare(a.Id, b.Id), FloatCompare(b.Level, a.Level), FloatCompare(a.MaxExp, b.MaxExp)));
            }

            /// <summary>
            /// 합성 재료용 레벨순 정렬
            /// </summary>
            public static int SortByLevelForForge(IngredientModel a, IngredientModel b)
            {
                // Level first, then rank, MaxExp and id, each in the same direction as
                // SortByRankForForge.
                return ifZero(a, b, MultiCompare(FloatCompare(b.Level, a.Level), RankCompare(b.Rank, a.Rank), FloatCompare(a.MaxExp, b.MaxExp), StringCompare(a.Id, b.Id)));
            }

            /// <summary>
            /// 합성 재료용 경험치 순 정렬
            /// </summary>
            public static int SortByExpForForge(IngredientModel a, IngredientModel b)
            {
                // Smaller MaxExp first, then higher level, higher rank and smaller id.
                return ifZero(a, b, MultiCompare(FloatCompare(a.MaxExp, b.MaxExp), FloatCompare(b.Level, a.Level), RankCompare(b.Rank, a.Rank), StringCompare(a.Id, b.Id)));
            }

            /// <summary>
            /// 타입순 정렬
            /// </summary>
            public static int SortByType(ModelBase a, ModelBase b)
            {
                // Orders by the enum's integer value, higher first, then higher rank and greater
                // id.
                if (a.GetType() == typeof(ActorModel))
                    return ifZero(a, b, MultiCompare((int)(b as ActorModel).prefer - (int)(a as ActorModel).prefer, RankCompare((b as ActorModel).Rank, (a as ActorModel).Rank), StringCompare((b as ActorModel).Id, (a as ActorModel).Id)));
                else if (a.GetType() == typeof(WeaponModel))
                    return ifZero(a, b, MultiCompare((int)(b as WeaponModel).type - (int)(a as WeaponModel).type, RankCompare((b as WeaponModel).Rank, (a as WeaponModel).Rank), StringCompare((b as WeaponModel).Id, (a as WeaponModel).Id)));
                return 0;
            }
            private static int ifZero(ModelBase a, ModelBase b, int t)
            {
                // Any full tie falls back to the inventory key, higher first.
                return t != 0 ? t : SortByKey(a, b);
            }
        }
        public static int InventorySortByCount(Transform a, Transform b)
        {
            var ma = a.GetComponent<Telreto.FxR.GUI.InventoryItemController>();
            var mb = b.GetComponent<Telreto.FxR.GUI.InventoryItemController>();
            // Items that lack the component count as equal to everything.
            if (ma == null || mb == null)
                return 0;
            if (ma.Count > mb.Count)
                return 1;
            else if (ma.Count == mb.Count)
                return 0;
            return -1;
        }

        //Party
        public static int PartySortByCount(Transform a, Transform b)
        {
            var ma = a.GetComponent<Telreto.FxR.GUI.PartyItemController>();
            var mb = b.GetComponent<Telreto.FxR.GUI.PartyItemController>();
            if (ma.Count > mb.Count)
                return 1;
            else if (ma.Count == mb.Count)
                return 0;
            return -1;
        }

        /// <summary>
        /// 친구 목록 정렬
        /// </summary>
        public static class FriendSorters
        {
            /// <summary>
            /// Both values are negative, so in GetVal subtracting one adds a large offset and
            /// adding one subtracts it.
            /// </summary>
            static float MAXFLOAT = -1.7014117e+38f;
            static int MAXINT = -1073741814;
            /// <summary>
            /// 공격력순
            /// </summary>
            public static int SortByAttack(FriendModel a, FriendModel b)
            {
                // Descending by weighted attack. The weighted values are long and compared, not
                // subtracted, so opposite group weights cannot overflow and flip the sign.
                return GetVal(GetTotalAttack(b.Slot), b).CompareTo(GetVal(GetTotalAttack(a.Slot), a));
            }

            /// <summary>
            /// 스코어순
            /// </summary>
            public static int SortByScore(FriendModel a, FriendModel b)
            {
                // Equal raw scores go straight to SortByName. Otherwise the weighted scores are
                // compared, higher first.
                if (b.Score == a.Score)
                    return SortByName(a, b);
                return ifZero(a, b, GetVal(b.Score, b).CompareTo(GetVal(a.Score, a)));
            }

            /// <summary>
            /// 속도순
            /// </summary>
            public static int SortBySpeed(FriendModel a, FriendModel b)
            {
                // Weighted total speed, higher first. GetTotalSpeed negates the effective
                // cooltime, so quicker setups score higher.
                return ifZero(a, b, FloatCompare(GetVal(GetTotalSpeed(b.Slot), b), GetVal(GetTotalSpeed(a.Slot), a)));
            }

            /// <summary>
            /// 레어도순
            /// </summary>
            public static int SortByRank(FriendModel a, FriendModel b)
            {
                // Weighted rank sort order, higher first, read from each slot's actor.
                return ifZero(a, b, GetVal(RankToInt(b.Slot.ActorModel.Rank), b).CompareTo(GetVal(RankToInt(a.Slot.ActorModel.Rank), a)));
            }

            /// <summary>
            /// 이름순
            /// </summary>
            public static int SortByName(FriendModel a, FriendModel b)
            {
                // Compares each side's name comparison rather than the names themselves. For "Ann"
                // and "Bob" in the same group, Bob's side holds a positive value and Ann's a
                // negative one, so Bob comes first and names run in descending order. Group
                // weights still lift or sink whole groups.
                return ifZero(a, b, GetVal(string.Compare(b.Name, a.Name), b).CompareTo(GetVal(string.Compare(a.Name, b.Name), a)));
            }

            /// <summary>
            /// 마지막 게임 시간 순
            /// </summary>
            public static int SortByLastGamePlayTime(FriendModel a, FriendModel b)
            {
                // Weighted last play time converted to int, larger value first.
                return ifZero(a, b, GetVal((int)b.FriendSocialPlatform.LastGamePlayTime, b).CompareTo(GetVal((int)a.FriendSocialPlatform.LastGamePlayTime, a)));
            }


            /// <summary>
            /// 그룹에 해당하는 가중치를 부여하여 sort시에 상위로 올라가도록 한다.
            /// </summary>
            static long GetVal(long val, FriendModel a)
            {
                // Friends with receivable present points get a large positive offset, so they sort
                // first under the descending compares. Of the rest, those whose ApSendable is
                // false get a large negative offset and sort last. The receivable check runs
                // first, so it wins when both apply. For example, a receivable score of 100
                // outranks a plain score of 500.
                if (a.PresentPointTimeReceivable)
                    return -MAXINT + val;
                if (!a.ApSendable)
                    return MAXINT + val;
                return val;
            }

            /// <summary>
            /// float
            /// </summary>
            static float GetVal(float val, FriendModel a)
            {
                if (a.PresentPointTimeReceivable)
                    return -MAXFLOAT + val;
                if (!a.ApSendable)
                    return MAXFLOAT + val;
                return val;
            }

            static int GetTotalAttack(SlotModel slot)
            {
                if (slot == null)
                    return 0;
                WeaponModel weaponModel = slot.WeaponModel;
                ActorModel actorModel = slot.ActorModel;
                // A missing weapon counts as 10 attack and a missing actor as 0. Each part is
                // truncated before summing, so actor 12.7, no weapon and bonus 3.9 give 12 + 10 +
                // 3 = 25.
                float num = weaponModel != null ? weaponModel.Attack : 10;
                float total = actorModel != null ? actorModel.Attack : 0;
                int result = (int)total + (int)num + (int)slot.BonusAttack;
                return result;
            }

            static float GetTotalSpeed(SlotModel slot)
            {
                if (slot == null)
                    return 0;
                ActorModel actorModel = slot.ActorModel;
                WeaponModel weaponModel = slot.WeaponModel;

                // A missing actor's speed defaults to 100 and a missing weapon's cooltime to 0.28.
                // Speed scales the cooltime as a percentage: speed 200 and cooltime 0.5 give -(0.5
                // / 2) = -0.25, which beats speed 100 at -0.5.
                float rate = actorModel != null ? actorModel.Speed : 100;
                float cooltime = weaponModel != null ? weaponModel.Cooltime : 0.28f;
                return -(cooltime / (rate / 100));
            }

            static int ifZero(FriendModel a, FriendModel b, int t)
            {
                // Ties between friends break on user id, greater first.
                return t != 0 ? t : string.Compare(b.UserId, a.UserId);
            }
        }
        /// <summary>
        /// Level-up sorters compare SortByMaxLevel(a, b) first, which pushes maxed items after the
        /// others, and break ties through ifZero. Rank-up sorters use SortByMaxLevel(b, a), which
        /// pulls maxed items to the front. They end their MultiCompare with SortByKey, which parses
        /// both inventory keys on every call.
        /// </summary>
        public static class ForgeSorters
        {
            /// <summary>
            /// 강화 재료용 Rank 정렬
            /// </summary>
            public static int SortByRankForLevelUp(IngredientModel a, IngredientModel b)
            {
                // Non-maxed items first, then the same key order as SortByRankForForge.
                return ifZero(a, b, MultiCompare(SortByMaxLevel(a, b), RankCompare(b.Rank, a.Rank), StringCompare(a.Id, b.Id), FloatCompare(b.Level, a.Level), FloatCompare(a.MaxExp, b.MaxExp)));
            }

            /// <summary>
            /// 강화 재료용 레벨순 정렬
            /// </summary>
            public static int SortByLevelForLevelUp(IngredientModel a, IngredientModel b)
            {
                return ifZero(a, b, MultiCompare(SortByMaxLevel(a, b), FloatCompare(b.Level, a.Level), RankCompare(b.Rank, a.Rank), FloatCompare(a.MaxExp, b.MaxExp), StringCompare(a.Id, b.Id)));
            }

            /// <summary>
            /// 강화 재료용 경험치순 정렬
            /// </summary>
            public static int SortByExpForLevelUp(IngredientModel a, IngredientModel b)
            {
                return ifZero(a, b, MultiCompare(SortByMaxLevel(a, b), FloatCompare(a.MaxExp, b.MaxExp), FloatCompare(b.Level, a.Level), RankCompare(b.Rank, a.Rank), StringCompare(a.Id, b.Id)));
            }

            /// <summary>
            /// 승급용 레어도순 정렬
            /// </summary>
            public static int SortByRankForRankUp(IngredientModel a, IngredientModel b)
            {
                // Maxed items first, then higher rank, smaller id, higher level, smaller MaxExp
                // and higher inventory key.
                return MultiCompare(SortByMaxLevel(b, a), RankCompare(b.Rank, a.Rank), StringCompare(a.Id, b.Id), FloatCompare(b.Level, a.Level), FloatCompare(a.MaxExp, b.MaxExp), SortByKey(a, b));
            }

            /// <summary>
            /// 승급용 레벨순 정렬
            /// </summary>
            public static int SortByLevelForRankUp(IngredientModel a, IngredientModel b)
            {
                return MultiCompare(SortByMaxLevel(b, a), FloatCompare(b.Level, a.Level), RankCompare(b.Rank, a.Rank), FloatCompare(a.MaxExp, b.MaxExp), StringCompare(a.Id, b.Id), SortByKey(a, b));
            }

            /// <summary>
            /// 승급용 경험치순 정렬
            /// </summary>
            public static int SortByExpForRankUp(IngredientModel a, IngredientModel b)
            {
                // Unlike the other rank-up sorters, this one has no id key, so equal MaxExp, rank
                // and level go straight to the inventory key.
                return MultiCompare(SortByMaxLevel(b, a), FloatCompare(a.MaxExp, b.MaxExp), RankCompare(b.Rank, a.Rank), FloatCompare(b.Level, a.Level), SortByKey(a, b));
            }

            /// <summary>
            /// Returns 1 when only a is maxed, -1 when only b is, and 0 when both or neither are.
            /// </summary>
            private static int SortByMaxLevel(IngredientModel a, IngredientModel b)
            {
                if (a.IsMaxLevel && !b.IsMaxLevel)
                    return 1;
                else if (!a.IsMaxLevel && b.IsMaxLevel)
                    return -1;
                return 0;
            }

            /// <summary>
            /// 획득순 정렬
            /// </summary>
            private static int SortByKey(ModelBase a, ModelBase b)
            {
                // Same higher-key-first rule as the inventory SortByKey, kept private to these
                // sorters.
                if (a.GetType() == typeof(ActorModel))
                    return int.Parse((b as ActorModel).InventoryKey) - int.Parse((a as ActorModel).InventoryKey);
                else if (a.GetType() == typeof(WeaponModel))
                    return int.Parse((b as WeaponModel).InventoryKey) - int.Parse((a as WeaponModel).InventoryKey);
                return 0;
            }

            private static int ifZero(ModelBase a, ModelBase b, int t)
            {
                return t != 0 ? t : SortByKey(a, b);
            }
        }
        #endregion
    }
}
