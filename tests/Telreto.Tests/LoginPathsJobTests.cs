using System.IO;
using System.IO.Compression;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The login's other paths, each as a user runs it: the Player against the server stand-in.
	/// </summary>
	public class LoginPathsJobTests
	{
		static string LastScreen(string output)
		{
			return output.Substring(output.LastIndexOf("scene OutGame\n"));
		}

		[Fact]
		public void ReturningPlayer_LogsInWithTheStoredAccount_TermsAgainOnlyWhenNewer()
		{
			PlayerRun run = new PlayerRun();
			run.PlayFromMainPage();
			string again = run.Play("click OkButton", "show");

			Assert.DoesNotContain("api/check_played", again);
			Assert.DoesNotContain("api/join_telreto", again);
			Assert.DoesNotContain("JpTermsPopupPanel", again);
			Assert.Contains("\"token\":\"token-1001\"", again.Substring(again.IndexOf("api/login")));
			Assert.Contains("MainPanel", LastScreen(again));

			run.Answers["config"] = "{\"terms_ver\": 2}";
			Assert.Contains("JpTermsPopupPanel", LastScreen(run.Play("show")));
		}

		[Fact]
		public void Migration_RefusesAnEmptyCode_ThenTakesOverTheAccount()
		{
			string output = new PlayerRun().Play("click OkButton", "click ContinueButton", "click SubmitButton", "show", "click OkButton",
				"click ContinueButton", "input UserId 2001", "input MigrationCode ABCD1234", "click SubmitButton", "click OkButton", "show");

			string refused = output.Substring(0, output.IndexOf("api/migrate"));
			Assert.Contains("引き継ぎに失敗しました。入力内容をご確認ください。", refused);
			Assert.Contains("\"migration_code\":\"ABCD1234\"", output);
			Assert.Contains("api/migrate_expire", output);
			Assert.Contains("\"token\":\"token-2001\"", output.Substring(output.IndexOf("api/login")));
			Assert.Contains("MainPanel", LastScreen(output));
		}

		[Fact]
		public void UpdateRequired_OpensTheStoreAndQuits_WithoutLogin()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["gateway"] = "{\"need_update\": true, \"server\": \"{this_server}\", \"update_popup\": {\"title\": \"Update\", \"msg\": \"New!\", \"url\": \"http://store.example/telreto\"}}";
			string output = run.Play("show", "click OkButton", "show");

			Assert.Contains("New!", LastScreen(output));
			Assert.EndsWith("OpenURL: http://store.example/telreto\n", output);
			Assert.DoesNotContain("api/login", output);
		}

		[Fact]
		public void TextBundle_ChangesTheNextShownText_AndIsKeptForTheNextStart()
		{
			PlayerRun run = new PlayerRun();
			MemoryStream bundle = new MemoryStream();
			using (ZipArchive zip = new ZipArchive(bundle, ZipArchiveMode.Create))
			using (StreamWriter writer = new StreamWriter(zip.CreateEntry("texts.json").Open()))
				writer.Write(File.ReadAllText(Path.Combine(run.Resources, "Texts", "ja_JP", "texts.json")).Replace("ゲームを始める前に", "プレイ前に"));
			run.Files["text_plain_2.zip"] = bundle.ToArray();
			run.Answers["res_version"] = "{\"res_version\": {\"text_plain\": {\"ver\": 2, \"url\": \"{this_server}/text_plain_2.zip\"}}}";
			string first = run.Play("show");

			Assert.Contains("downloading http://127.0.0.1:", first);
			Assert.Contains("Message \"プレイ前に利用規約をお読みのうえ、同意してください。\"", LastScreen(first));
			string second = run.Play("show");
			Assert.Contains("text_plain_2.zip (version 2) from the cache", second);
			Assert.DoesNotContain("downloading", second);
			Assert.Contains("プレイ前に", LastScreen(second));
		}
	}
}
