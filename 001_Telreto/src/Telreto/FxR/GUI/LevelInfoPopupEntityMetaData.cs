/*
 * Typed accessors over the metadata's keyed store for everything the level info popup displays:
 * profile strings, normal and hell league grades as strings, rankings and weekly scores, level,
 * experience ratio, boost slots and reward items.
 */
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class LevelInfoPopupEntityMetaData : PopupEntityMetaData 
	{
		//------------------------------ Public Properties --------------------------//
		public string NickName
		{
			get { return this["nick_name"] as string; }
			set { this["nick_name"] = value; }	
		}

		/// <summary>
		/// Grades stay strings here; LevelInfoPopupController parses them into league enums when it
		/// picks the badge.
		/// </summary>
		public string GlobalRankingMainGrade
		{
			get { return this["main_grade"] as string; }
			set { this["main_grade"] = value; }	
		}

		public string GlobalRankingSubGrade
		{
			get { return this["sub_grade"] as string; }
			set { this["sub_grade"] = value; }	
		}
		
		/// <summary>
		/// The value-type getters unbox directly, so the stored value must be exactly that type; an
		/// int placed under weekly_score, for example, makes the long cast throw
		/// InvalidCastException.
		/// </summary>
		public int GlobalRanking
		{
			get { return (int)this["ranking"]; }
			set { this["ranking"] = value; }	
		}

		public long WeeklyScore
		{
			get { return (long)this["weekly_score"]; }
			set { this["weekly_score"] = value; }	
		}

		public string HellRankingMainGrade
		{
			get { return this["hell_main_grade"] as string; }
			set { this["hell_main_grade"] = value; }	
		}

		public string HellRankingSubGrade
		{
			get { return this["hell_sub_grade"] as string; }
			set { this["hell_sub_grade"] = value; }	
		}
		
		public int HellRanking
		{
			get { return (int)this["hell_ranking"]; }
			set { this["hell_ranking"] = value; }	
		}

		public long HellWeeklyScore
		{
			get { return (long)this["hell_weekly_score"]; }
			set { this["hell_weekly_score"] = value; }	
		}

		public string LeaderSkinName
		{
			get { return this["leader_skin_name"] as string; }
			set { this["leader_skin_name"] = value; }	
		}
		
		public string ProfileURL
		{
			get { return this["profile_url"] as string; }
			set { this["profile_url"] = value; }	
		}	

		public int AdventureLevel
		{
			get { return (int)this["adventure_level"]; }
			set { this["adventure_level"] = value; }	
		}	

		public float CurExpRatio
		{
			get { return (float)this["cur_exp_ratio"]; }
			set { this["cur_exp_ratio"] = value; }	
		}	
		
		/// <summary>
		/// The as casts give null when the stored object is not the expected collection type.
		/// </summary>
		public List<LevelBoostItemEntityMetaData> BoostItems
		{
			get { return this["boost_items"] as List<LevelBoostItemEntityMetaData>; }
			set { this["boost_items"] = value; }	
		}

		/// <summary>
		/// Each entry is expected to be a Hashtable with skin_name and amount, which is how the
		/// controller reads it.
		/// </summary>
		public ArrayList RewardItems
		{
			get { return this["reward_items"] as ArrayList; }
			set { this["reward_items"] = value; }	
		}
	}
}
