using System.IO;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The login job as a user runs it: the Player (the start) against the server stand-in, driven by
	/// typed commands, from the intro through the terms, the join and the data loading.
	/// </summary>
	public class LoginJobTests
	{
		const string Terms = "click OkButton";
		const string Join = "click JoinButton";

		[Fact]
		public void Join_LoadsTheUserAndOpensTheMainPage()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["config"] = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "config.json")).Replace("\"config_ui\": {", "\"config_ui\": { \"apple_qa\": \"N\",");
			string output = run.Play(Terms, Join, "input Nickname Hana", "click SubmitButton", "click OkButton", "show", "click OkButton", "show");

			// With apple_qa "N" the game is not in QA mode: the server's notice is shown.
			Assert.Contains("Message \"New stories have been added. Have a good run!\"", output.Substring(output.IndexOf("scene OutGame\n")));
			string shown = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("MainPanel", shown);
			Assert.Contains("userName \"Usagi\"", shown);
			Assert.Contains("rubyLabel \"1200\"", shown);
			Assert.Contains("crystalLabel \"30\"", shown);
		}

		[Fact]
		public void Join_WithAnEmptyNickname_IsRefusedBeforeTheServerIsAsked()
		{
			string output = new PlayerRun().Play(Terms, Join, "click SubmitButton", "show");

			string shown = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("AlertPopupPanel", shown);
			Assert.Contains("ニックネームは1～8文字で入力してください。", shown);
			Assert.DoesNotContain("ゲストでプレイ", shown);
			Assert.DoesNotContain("api/join_telreto", output);
		}

		[Fact]
		public void InvalidAuth_ShowsTheErrorAndGoesBackToTheIntro()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["adventure_level_info"] = "{\"common\":{\"status\":-3,\"msg\":\"invalid auth\"}}";
			string output = run.Play(Terms, Join, "input Nickname Hana", "click SubmitButton", "click OkButton", "show", "click OkButton");

			string afterError = output.Substring(output.IndexOf("api/adventure_level_info"));
			Assert.Contains("認証エラー", afterError);
			Assert.Contains("scene Intro loaded", afterError.Substring(afterError.IndexOf("認証エラー")));
			Assert.DoesNotContain("MainPanel", output);
		}
	}
}
