/*
 * Covers the login paths other than a first join, through PlayerRun: returning players, migration,
 * forced update, downloaded text bundles, token crypto checks, a server that is not up yet, login
 * refusals and retries. Several tests call Play twice on one run, so the second start reads the
 * preferences, cache and answers left by the first, and an answer changed between runs applies
 * only to the later one.
 */
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The login's other paths, each as a user runs it: the Player against the server stand-in.
	/// </summary>
	public class LoginPathsJobTests
	{
		[Fact]
		public void ReturningPlayer_LogsInWithTheStoredAccount_TermsAgainOnlyWhenNewer()
		{
			PlayerRun run = new PlayerRun();
			// The first run joins and saves the account, so the second start logs in with it
			// without asking the server whether the device was played before and without joining
			// again.
			run.PlayFromMainPage();
			string again = run.Play("click OkButton", "show");

			Assert.DoesNotContain("api/check_played", again);
			Assert.DoesNotContain("api/join_telreto", again);
			Assert.DoesNotContain("JpTermsPopupPanel", again);
			Assert.Contains("\"token\":\"token-1001\"", again.Substring(again.IndexOf("api/login")));
			Assert.Contains("MainPanel", PlayerRun.LastScreen(again));

			// A higher terms version in the config brings the terms popup back on the next start.
			run.Answers["config"] = "{\"terms_ver\": 2}";
			Assert.Contains("JpTermsPopupPanel", PlayerRun.LastScreen(run.Play("show")));
		}

		[Fact]
		public void Migration_RefusesAnEmptyCode_ThenTakesOverTheAccount()
		{
			string output = new PlayerRun().Play("click OkButton", "click ContinueButton", "click SubmitButton", "show", "click OkButton",
				"click ContinueButton", "input UserId 2001", "input MigrationCode ABCD1234", "click SubmitButton", "click OkButton", "show");

			// Only the output before the first migrate request is searched, so the refusal must
			// come before any request is sent.
			string refused = output.Substring(0, output.IndexOf("api/migrate"));
			Assert.Contains("引き継ぎに失敗しました。入力内容をご確認ください。", refused);
			Assert.Contains("\"migration_code\":\"ABCD1234\"", output);
			Assert.Contains("api/migrate_expire", output);
			Assert.Contains("\"token\":\"token-2001\"", output.Substring(output.IndexOf("api/login")));
			Assert.Contains("MainPanel", PlayerRun.LastScreen(output));
		}

		[Fact]
		public void UpdateRequired_OpensTheStoreAndQuits_WithoutLogin()
		{
			PlayerRun run = new PlayerRun();
			// The gateway answer asks for an update, so no login must follow.
			run.Answers["gateway"] = "{\"need_update\": true, \"server\": \"{this_server}\", \"update_popup\": {\"title\": \"Update\", \"msg\": \"New!\", \"url\": \"http://store.example/telreto\"}}";
			string output = run.Play("show", "click OkButton", "show");

			Assert.Contains("New!", PlayerRun.LastScreen(output));
			// Once the store link is opened no further scene is loaded.
			Assert.DoesNotContain("scene ", output.Substring(output.IndexOf("OpenURL: http://store.example/telreto\n")));
			Assert.DoesNotContain("api/login", output);
		}

		[Fact]
		public void TextBundle_ChangesTheNextShownText_AndIsKeptForTheNextStart()
		{
			PlayerRun run = new PlayerRun();
			MemoryStream bundle = new MemoryStream();
			// The archive and its writer are both disposed before ToArray, which is needed because
			// the zip is complete only once disposed; MemoryStream.ToArray still works on a closed
			// stream.
			using (ZipArchive zip = new ZipArchive(bundle, ZipArchiveMode.Create))
			using (StreamWriter writer = new StreamWriter(zip.CreateEntry("texts.json").Open()))
				writer.Write(File.ReadAllText(Path.Combine(run.Resources, "Texts", "ja_JP", "texts.json")).Replace("ゲームを始める前に", "プレイ前に"));
			run.Files["text_plain_2.zip"] = bundle.ToArray();
			// The res_version answer points the text_plain resource at version 2, which is the
			// file served above.
			run.Answers["res_version"] = "{\"res_version\": {\"text_plain\": {\"ver\": 2, \"url\": \"{this_server}/text_plain_2.zip\"}}}";
			string first = run.Play("show");

			Assert.Contains("downloading http://127.0.0.1:", first);
			Assert.Contains("Message \"プレイ前に利用規約をお読みのうえ、同意してください。\"", PlayerRun.LastScreen(first));
			string second = run.Play("show");
			// The second start finds version 2 already cached and does not download it again.
			Assert.Contains("text_plain_2.zip (version 2) from the cache", second);
			Assert.DoesNotContain("downloading", second);
			Assert.Contains("プレイ前に", PlayerRun.LastScreen(second));
		}
	
		[Fact]
		public void CryptoCheck_OfAStoredTokenThisDeviceCannotDecrypt()
		{
			PlayerRun run = new PlayerRun();
			run.PlayFromMainPage();
			string prefs = Path.Combine(run.Prefs, "PlayerPrefs.json");
			// The stored gamer token is replaced with a plain value that this device cannot
			// decrypt, which sends the next start through crypto_check.
			File.WriteAllText(prefs, Regex.Replace(File.ReadAllText(prefs), "(\"UserGamerToken_for_[^\"]*\":)\"[^\"]*\"", "$1\"token-1001\""));
			string checkedOk = run.Play("click OkButton", "show");

			Assert.Contains("\"nickname\":\"Usagi\"", checkedOk.Substring(checkedOk.IndexOf("api/crypto_check")));
			// After a passing check, the login asks for the device id to be updated.
			Assert.Contains("\"update_devid_id\":1", checkedOk.Substring(checkedOk.IndexOf("api/login")));
			Assert.Contains("MainPanel", PlayerRun.LastScreen(checkedOk));

			// A failing crypto_check answer stops the start before any login.
			run.Answers["crypto_check"] = "{\"common\":{\"status\":-160}}";
			string refused = run.Play("show");
			Assert.Contains("アカウントの認証に失敗しました。", PlayerRun.LastScreen(refused));
			Assert.DoesNotContain("api/login", refused);
		}
	
		[Fact]
		public void ServerNotRunning_ShowsTheNetworkError_AndTheRetryGoesOn()
		{
			PlayerRun run = new PlayerRun();
			run.ServerAfter = 1;
			// The network error appears during the run, but after OK the retry goes on and the
			// last screen is the terms popup.
			string output = run.Play("show", "click OkButton", "show");

			Assert.Contains("Title \"通信エラー\"", output);
			Assert.DoesNotContain("通信エラー", PlayerRun.LastScreen(output));
			Assert.Contains("JpTermsPopupPanel", PlayerRun.LastScreen(output));
		}
	
		[Fact]
		public void LoginRefusals_BannedShowsTheBan_VersionErrorQuits()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["login"] = "{\"common\":{\"status\":-16,\"msg\":\"banned\"},\"params\":{\"ban_date\":\"2027/01/01\",\"reason\":\"cheat\"}}";
			string banned = run.Play("click OkButton", "click JoinButton", "input Nickname Hana", "click SubmitButton", "click OkButton", "show");
			// The ban's end date from the answer is shown on the last screen.
			Assert.Contains("期限: 2027/01/01", PlayerRun.LastScreen(banned));

			run.Answers["login"] = "{\"common\":{\"status\":-1}}";
			string version = run.Play("show", "click OkButton", "show");
			Assert.Contains("バージョンエラー", PlayerRun.LastScreen(version));
			// Only one screen is printed: the later show prints none, because the game quits after
			// the version error.
			Assert.Equal(1, Regex.Matches(version, "scene OutGame\n").Count);
		}

		[Fact]
		public void LoginFailingAfterTheJoin_OkRetriesTheLogin_NotTheJoin()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["login"] = "{\"common\":{\"status\":-2,\"msg\":\"db\"}}";
			string output = run.Play("click OkButton", "click JoinButton", "input Nickname Hana", "click SubmitButton", "click OkButton", "click OkButton");

			// A failed login after the join retries the login on OK; the join is sent once and the
			// login twice.
			Assert.Equal(1, Regex.Matches(output, "api/join_telreto\n").Count);
			Assert.Equal(2, Regex.Matches(output, "api/login\n").Count);
		}

		[Fact]
		public void AdventureLevelFailing_ShowsTheError_AndOkRetriesIt()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["adventure_level_info"] = "{\"common\":{\"status\":-2,\"msg\":\"db\"}}";
			string output = run.Play("click OkButton", "click JoinButton", "input Nickname Hana", "click SubmitButton", "click OkButton", "show", "click OkButton");

			Assert.Contains("AlertPopupPanel", PlayerRun.LastScreen(output));
			// OK on the error sends the same request again, so it appears twice.
			Assert.Equal(2, Regex.Matches(output, "api/adventure_level_info\n").Count);
		}
	}
}
