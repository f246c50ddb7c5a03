/*
 * Lists quest objective kinds, each pinned to an explicit integer from -1 to 35, so reordering
 * entries does not change stored values.
 */
namespace Telreto.FxR
{
	public enum QuestObjectiveType
	{
		/// <summary>
		/// Unknown is -1, which keeps every real objective at zero or above.
		/// </summary>
		Unknown = -1,
		Gotcha = 0,
		Score = 1,
		Score_kill = 2,
		Money = 3,
		Distance = 4,
		Combo = 5,
		Kills = 6,
		Playtime = 7,
		Used_ruby = 8,
		Merc_rank = 9,
		Used_berserk = 10,
		Used_revival = 11,
		Party_activated = 12,
		Premium_gotcha = 13,
		Jumped = 14,
		Double_jumped = 15,
		Refresh_gotcha = 16,
		Send_invite = 17,
		Send_thanks = 18,
		Present_gotcha = 19,
		Stage = 20,
		Last_stage = 21,
		Gotcha_rank_character = 22,
		Gotcha_rank_weapon = 23,
		Destroyed_Minion = 24,
		Destroyed_Slime = 25,
		Destroyed_Multileg = 26,
		Destroyed_Champion = 27,
		Destroyed_Air = 28,
		Destroyed_Barrier = 29,
		Destroyed_Box = 30,
		Weekly_quest = 31,
		/// <summary>
		/// Destroyed_Bat comes after Weekly_quest, so the destroy objectives do not form one
		/// contiguous range.
		/// </summary>
		Destroyed_Bat = 32,
		DropItem = 33,
		Collect_Trophy = 34,
		Trophy = 35
	}
}
