/*
 * Checks a list of slots against lists of actor IDs or ranks: by count of each ID, by presence at
 * each position, or by rank in order.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Telreto.FxR
{
    public static class ModelUtil
    {
        public static bool SlotModelContain(List<SlotModel> list1, ArrayList list2)
        {
            // Each ID is counted, so duplicates must be matched as many times: IDs [a, a, b]
            // against slots holding a, b, c leave a at 1 and return false. An empty ID list
            // returns true. Items of list2 must be strings, or the foreach cast throws.
            var dic = new Dictionary<string, int>();
            foreach (string actorId in list2)
            {
                if (dic.ContainsKey(actorId))
                {
                    dic[actorId]++;
                }
                else
                {
                    dic.Add(actorId, 1);
                }
            }
            foreach (var element in list1)
            {
                if (element.ActorModel != null && dic.ContainsKey(element.ActorModel.Id))
                {
                    dic[element.ActorModel.Id]--;
                }
            }
            return dic.Values.All(actor => actor <= 0);
        }

        public static List<bool> SlotModelCompare(List<SlotModel> list1, ArrayList list2)
        {
            List<bool> result = new List<bool>();
            // Stops at the shorter list and checks membership anywhere in list2, not at the same
            // index.
            for (int i = 0; i < list1.Count && i < list2.Count; i++)
            {
                if (list1[i].ActorModel != null)
                {
                    result.Add(list2.Contains(list1[i].ActorModel.Id));
                }
                else
                {
                    result.Add(false);
                }
            }
            return result;
        }

        public static bool SlotActorRankCompare(List<SlotModel> list1, List<string> ranklist)
        {
            // Compares only the overlapping positions, ignoring case. An empty slot in that range
            // fails, while extra ranks beyond the slot count are ignored.
            for (int i = 0; i < ranklist.Count && i < list1.Count; i++)
            {
                if (list1[i] != null && list1[i].ActorModel != null)
                {
                    if (!string.Equals(list1[i].ActorModel.Rank, ranklist[i], System.StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }
}
