/*
 * Holds a read-only snapshot of a player's ranking profile built from one Hashtable whose numbers
 * are boxed doubles. Slot number and story score are required, while hell grades default to Bronze
 * and C, hell score to 0, adventure level to 1 and last game time to -1.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Telreto.FxR
{
	[Serializable]
	public class UserInfo
	{
		public readonly string Userid;
		public readonly long MaxScore; //스토리 최대 점수
		public readonly long MaxHellScore; //hell 최대 점수
        public readonly int LeaderSlotNum;
		public readonly double LastGameTime;
		public readonly string LeagueMainGrade;
		public readonly string LeagueSubGrade;
		public readonly string HellMainGrade;    // NOTE : 헬모드 최대도진 등급, 브론즈, 처음시작 
		public readonly string HellSubGrade;     // NOTE : 헬모드  최대도진 서브 등급, C(처음시작)
		public readonly string ProfileUrl;
		public readonly string Nickname;
        /// <summary>
        /// The constructor assigns this in both branches, so the initializer is always overwritten.
        /// </summary>
        public readonly int AdventureLevel = 1;

        public UserInfo(Hashtable data, string uerId)
        {
            Userid = uerId;
            // Unboxing a missing key throws NullReferenceException, so represent_slot_num and
            // score must be present.
            LeaderSlotNum = (int)((double)data["represent_slot_num"]);

            if (data["last_game_time"] != null)
            {
                LastGameTime = (double)data["last_game_time"];
            }
            else
            {
                // -1 marks that no last game time was sent.
                LastGameTime = -1;
            }

			MaxScore = (long)(double)data["score"];
            LeagueMainGrade = data["league_main_grade"] as string;
			LeagueSubGrade = data["league_sub_grade"] as string;

			if(data.ContainsKey("hell_score"))
            {
				MaxHellScore = (long)(double)data["hell_score"];
			}
            if (data.ContainsKey("hell_main_grade"))
            {
                HellMainGrade = data["hell_main_grade"] as string;
            }
            else
            {
                HellMainGrade = GlobalRankingStorage.LeagueMainGrade.Bronze.ToString();
            }

            if (data.ContainsKey("hell_sub_grade"))
            {
                HellSubGrade = data["hell_sub_grade"] as string;
            }
            else
            {
                HellSubGrade = GlobalRankingStorage.LeagueSubgrade.C.ToString();
            }

            // A missing profile image or nickname leaves null.
            ProfileUrl = data["profile_image"] as string;
            Nickname = data["nickname"] as string;

			if(data.ContainsKey("adventure_level"))
            {
				AdventureLevel = (int)(double)data["adventure_level"];
			}
            else
            {
				AdventureLevel = 1;
			}
        }
	}
}
