/*
 * Plays the quest page from the main page, with edited login and refresh answers, and reads the
 * printed screens for badges, rewards and messages. The last test sets up QuestStorage directly
 * with one Kills quest, then checks how a run's count is stored and how many quests it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Telreto.FxR;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The quest job from the main page's quest button (QuestPanel), and the progress counting of QuestStorage it rests on.
	/// </summary>
	public class QuestJobTests
	{
		[Fact]
		public void CompletingAFinishedQuest_GivesItsReward()
		{
			string output = new PlayerRun().PlayFromMainPage("show", "click QuestButton", "click SucceedButton", "show", "click HomeButton", "show");

			// Starts from the first show: the main page, whose badge counts one finished quest.
			string main = output.Substring(output.IndexOf("scene OutGame\n"));
			Assert.Contains("QuestBadge\n            Label \"1\"", main);
			// Takes the first screen after api/quest_complete, which is the quest page with the
			// reward already taken.
			string after = output.Substring(output.IndexOf("scene OutGame\n", output.IndexOf("api/quest_complete")));
			Assert.Contains("Amount \"1/2\"", after);
			Assert.Contains("rubyLabel \"1300\"", after);
			// The bottom bar's quest notice goes with the quest page.
			Assert.Contains("SubLabel \"クエストを達成して報酬を受け取ろう\"", after);
			// Back on the main page, that notice is gone.
			Assert.DoesNotContain("クエストを達成して報酬を受け取ろう", PlayerRun.LastScreen(output));
		}

		[Fact]
		public void Refresh_WithTooLittleMoney_IsRefused()
		{
			PlayerRun run = new PlayerRun();
			// Refuses with status −8, need 300 and has 100. The message names the 200 rubies short
			// (300 − 100), and the quest list stays as it was.
			run.Answers["quest_refresh"] = "{\"common\":{\"status\":-8},\"params\":{\"need\":300,\"has\":100,\"type\":\"money\"}}";
			string output = run.PlayFromMainPage("click QuestButton", "click RefreshButton", "show", "click OkButton", "show");

			Assert.Contains("300ルビーでクエストを更新しますか?", output);
			string after = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("ルビーが200足りません。", after);
			Assert.Contains("Message \"敵を30体倒す\"", after);
		}

		/// <summary>A quest with two objectives this client does not know (a newer server's) still loads: the main page and the quest list.</summary>
		[Fact]
		public void AQuestWithTwoUnknownObjectives_StillLoads()
		{
			PlayerRun run = new PlayerRun();
			// Both Replace calls must match the login file. The first adds two objectives to the
			// Distance quest, and the second adds their progress.
			run.Answers["login"] = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "login.json"))
				.Replace("\"Distance\": { \"order\": \"More\", \"value\": 1000 } }", "\"Distance\": { \"order\": \"More\", \"value\": 1000 }, \"Jumped_far\": { \"order\": \"More\", \"value\": 3 }, \"Kicked\": { \"order\": \"More\", \"value\": 2 } }")
				.Replace("\"Distance\": { \"value\": 1000 } }", "\"Distance\": { \"value\": 1000 }, \"Jumped_far\": { \"value\": 1 }, \"Kicked\": { \"value\": 0 } }");
			string shown = PlayerRun.LastScreen(run.PlayFromMainPage("click QuestButton", "show"));

			Assert.Contains("QuestPanel", shown);
			Assert.Contains("Message \"1000m走る\"", shown);
		}

		/// <summary>
		/// Builds a single quest with id q and one Kills objective with a goal of 30. Progress is
		/// stored as a double.
		/// </summary>
		static Hashtable Quest(bool increasing, int progress)
		{
			Hashtable objective = new Hashtable { { "Kills", new Hashtable { { "order", "More" }, { "value", 30.0 }, { "increasing", increasing } } } };
			return new Hashtable { { "id", "q" }, { "activated", true }, { "objective", objective },
				{ "progress", new Hashtable { { "Kills", new Hashtable { { "value", (double)progress } } } } } };
		}

		/// <summary>
		/// Increasing: 10 + 25 = 35 reaches 30, so one quest is finished. Not increasing: the run's
		/// 25 takes the place of 10, still under 30, so none is finished.
		/// </summary>
		[Theory]
		[InlineData(true, 10, 25, 35, 1)]
		[InlineData(false, 10, 25, 25, 0)]
		public void StoredProgress_AddsUpOnlyWhereTheObjectiveKeepsIt(bool increasing, int before, int run, int after, int finished)
		{
			QuestStorage storage = new UnityEngine.GameObject("Quests").AddComponent<QuestStorage>();
			// Puts the quest straight into QuestDictionary, with no login.
			storage.QuestDictionary.Add("q", new QuestContainer(Quest(increasing, before)));

			storage.StoreQuestObject(QuestObjectiveType.Kills, run);

			Assert.Equal(after, storage.QuestDictionary["q"].QuestProgress[QuestObjectiveType.Kills].Value);
			Assert.Equal(finished, storage.CheckSucceedQuestCount);
		}
	}
}
