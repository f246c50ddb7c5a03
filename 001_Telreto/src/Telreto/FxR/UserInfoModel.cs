/*
 * Wraps a UserInfo in a model and exposes its fields as read-only properties, next to a
 * replaceable list of slot models. Every property reads through the public UserInfo field, so that
 * field must be assigned before any property is read, or a NullReferenceException follows.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR
{
    public class UserInfoModel : ModelBase
    {
        public UserInfo UserInfo;

        private List<SlotModel> slotModels = new List<SlotModel>();

        /// <summary>
        /// The setter swaps the list reference; callers still holding the old list do not see the
        /// new one.
        /// </summary>
        public List<SlotModel> SlotModels
        {
            get { return slotModels; }
            set { slotModels = value; }
        }

        public string UserId
        {
            get { return UserInfo.Userid; }
        }
        public long MaxScore
        {
            get { return UserInfo.MaxScore; }
        }
        public long MaxHellScore
        {
            get { return UserInfo.MaxHellScore; }
        }

        public int LeaderSlotNum
        {
            get { return UserInfo.LeaderSlotNum; }
        }

        public double LastGameTime
        {
            get { return UserInfo.LastGameTime; }
        }
        public string LeagueMainGrade
        {
            get { return UserInfo.LeagueMainGrade; }
        }
        public string LeagueSubGrade
        {
            get { return UserInfo.LeagueSubGrade; }
        }
        public string HellMainGrade
        {
            get { return UserInfo.HellMainGrade; }
        }
        public string HellSubGrade
        {
            get { return UserInfo.HellSubGrade; }
        }
        public string ProfileUrl
        {
            get { return UserInfo.ProfileUrl; }
        }
        public string Nickname
        {
            get { return UserInfo.Nickname; }
        }
        public int AdventureLevel
        {
            get { return UserInfo.AdventureLevel; }
        }
    }
}
