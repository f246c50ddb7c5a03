/*
 * Runs the ko_KR build by putting Resources_ko_KR before the normal resources on PlayerRun's
 * search path, then drives the terms, Kakao login, friends, invites, tokens and boasting through
 * PlayerRun. PlayKakao puts the fixed new-player prefix in front of each test's own commands.
 * Request pulls one logged request line out of the output, so the assertions read a single
 * request's body.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The Kakao version (ko_KR: its locale folder laid over Resources) and the phone services, run through the Player
	/// against the server stand-in.
	/// </summary>
	public class KakaoJobTests
	{
		/// <summary>A new ko_KR player's way to the main page: both terms boxes, agree, Kakao login, the server's notice.</summary>
		static readonly string[] ToKakaoMainPage = { "click TopCheckBox", "click BottomCheckBox", "click OkButton", "click KakaoLoginButton", "click OkButton" };

		/// <summary>
		/// The locale folder is joined ahead of the default path with the platform's path
		/// separator, so its files take precedence.
		/// </summary>
		static PlayerRun Korean()
		{
			PlayerRun run = new PlayerRun();
			run.Resources = Path.Combine(PlayerRun.Repository, "Resources_ko_KR") + Path.PathSeparator + run.Resources;
			return run;
		}

		/// <summary>
		/// The prefix is copied first and the test's commands after it, so the commands run once
		/// the main page is open.
		/// </summary>
		static string PlayKakao(PlayerRun run, params string[] commands)
		{
			string[] all = new string[ToKakaoMainPage.Length + commands.Length];
			ToKakaoMainPage.CopyTo(all, 0);
			commands.CopyTo(all, ToKakaoMainPage.Length);
			return run.Play(all);
		}

		[Fact]
		public void KakaoLogin_OpensTheMainPageWithTheKakaoNickname()
		{
			string output = PlayKakao(Korean(), "show");

			// The token is searched only after the first api/login mention, so it must be in the
			// login request.
			Assert.Contains("\"token\":\"kakao-test-token\"", output.Substring(output.IndexOf("api/login")));
			string shown = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("MainPanel", shown);
			Assert.Contains("userName \"Tokki\"", shown);
		}

		[Fact]
		public void TermsDetail_ShowsTheTermsTitleAndWholeText_UntilClosed()
		{
			string output = Korean().Play("click TopDetail", "show", "click CloseButton", "click BottomDetail", "show");

			string[] shown = output.Split("scene OutGame\n");
			// Piece 1 is the first detail and piece 2 the second; the second must not still show
			// the first one's title.
			Assert.Contains("ScrollPopupPanel\n          Title \"서비스 이용약관\"\n          Message \"서비스 이용약관", shown[1]);
			Assert.Contains("ScrollPopupPanel\n          Title \"개인정보 수집 및 이용\"\n          Message \"개인정보 수집 및 이용 안내", shown[2]);
			Assert.DoesNotContain("Title \"서비스 이용약관\"", shown[2]);
		}

		[Fact]
		public void KakaoLogin_NotJoined_Joins()
		{
			PlayerRun run = Korean();
			// With login answered by status -7, the run must go on to a join request.
			run.Answers["login"] = "{\"common\":{\"status\":-7}}";
			string output = PlayKakao(run);

			Assert.Contains("api/join\n", output.Substring(output.IndexOf("api/login")));
		}

		[Fact]
		public void KakaoLogin_Withdrawn_OffersRestore()
		{
			PlayerRun run = Korean();
			run.Answers["login"] = "{\"common\":{\"status\":-15}}";
			// The prefix is written out here because a "show" is needed between the login click
			// and the OK of the restore question.
			string output = run.Play("click TopCheckBox", "click BottomCheckBox", "click OkButton", "click KakaoLoginButton", "show", "click OkButton");

			Assert.Contains("Message \"탈퇴한 계정입니다. 복구하시겠습니까?\"", output);
			Assert.Contains("api/restore\n", output);
		}

		[Fact]
		public void AppleQa_GuestButton_JoinsTheGuestAccountAndOpensTheMainPage()
		{
			PlayerRun run = Korean();
			string config = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "config.json"));
			// The flag is inserted at the start of config_ui by replacing its opening brace, which
			// keeps the rest of the shipped config.
			run.Answers["config"] = config.Replace("\"config_ui\": {", "\"config_ui\": { \"apple_qa\": \"Y\",");
			string output = run.Play("click TopCheckBox", "click BottomCheckBox", "click OkButton", "show", "click GuestButton", "click OkButton", "show");

			Assert.Contains("GuestButton\n            Label \"게스트로 플레이\"", output);
			Assert.Contains("api/join_telreto", output);
			// A newline is part of the pattern so that api/join_telreto does not count as
			// api/join.
			Assert.DoesNotContain("api/join\n", output);
			Assert.Contains("MainPanel", PlayerRun.LastScreen(output));
		}

		[Fact]
		public void Invite_AKakaoFriend_SendsInviteAndCountsIt()
		{
			string output = PlayKakao(Korean(), "click FriendButton", "show", "click InviteButton", "click OkButton", "click OkButton", "show");

			Assert.Contains("api/invited_list", output);
			// The invite request must carry the chosen friend's id; the last screen shows the
			// invited count rising to one.
			Assert.Contains("\"friend_id\":\"88004\"", output.Substring(output.IndexOf("api/invite\n")));
			Assert.Contains("Label \"초대한 친구 1명\"", output.Substring(output.LastIndexOf("scene OutGame\n")));
		}

		[Fact]
		public void KakaoFriends_TheirIdsGoToScoreAndFriends_BlockedOnesCannotBeInvited()
		{
			string output = PlayKakao(Korean(), "click FriendButton", "show");

			// The ids go to score_and_friends in order; a blocked friend is not offered on the
			// page.
			Assert.Contains("\"friend_ids\":[\"88002\",\"88003\"", output.Substring(output.IndexOf("api/score_and_friends")));
			string page = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("Info \"Sasum님을 초대해 보세요\"", page);
			Assert.DoesNotContain("Norang", page);
		}

		[Fact]
		public void KakaoTokens_KeptEncrypted_SentOnTheNextStart_ClearedByUnregister()
		{
			PlayerRun run = Korean();
			// The same run is played twice, so the second start reads the preferences the first
			// one saved.
			string first = PlayKakao(run);
			string prefs = File.ReadAllText(Path.Combine(run.Prefs, "PlayerPrefs.json"));
			string second = run.Play("click KakaoLoginButton", "click OkButton", "click OthersButton", "click OptionButton", "click GRBButton", "show", "click CloseButton",
				"click UnregisterButton", "click OkButton");

			// On the first start the gateway gets an empty token; on the second it gets the stored
			// one, while the saved file holds an accessToken entry but never the plain token.
			Assert.Contains("\"token\":\"\"", Request(first, "gateway"));
			Assert.Contains("accessToken", prefs);
			Assert.DoesNotContain("kakao-test-token", prefs);
			Assert.Contains("\"token\":\"kakao-test-token\"", Request(second, "gateway"));
			Assert.Matches("GRBButton \"게임물 등급분류\"\n          UnregisterButton \"카카오 연결 해제\"\n(.|\n)*ImagePopupPanel", second);
			Assert.Contains("scene Intro loaded", second.Substring(second.IndexOf("api/unregister")));
			// After unregister the stored access token is empty.
			Assert.Contains("\"accessToken\":\"\"", File.ReadAllText(Path.Combine(run.Prefs, "PlayerPrefs.json")));
		}

		[Fact]
		public void Boast_AfterANewScore_SendsBoastPointForAPassedFriend()
		{
			// A short game is played and skipped to the result, so the result ranking shows which
			// friends the new score passed.
			string output = PlayKakao(Korean(), "click NormalStartButton", "click NormalButton", "show", "click GetSetButton", "frames 30", "click PauseButton", "click MainButton",
				"click SkipButton", "click CloseButton", "show", "click BoastButton", "click BoastButton", "click OkButton");

			// Piece 1 is the ready screen, listing both friends before the game.
			string ready = output.Split("scene OutGame\n")[1];
			Assert.Contains("friendname \"Yeou\"", ready);
			Assert.Contains("friendname \"Gom\"", ready);
			Assert.DoesNotContain("NullReferenceException", output);
			// Only the last result ranking popup is searched: the friend who was passed is listed
			// there and the other one is not.
			string passed = output.Substring(output.LastIndexOf("ResultRankingPopupPanel"));
			Assert.Contains("Nickname \"Yeou\"", passed);
			Assert.DoesNotContain("Nickname \"Gom\"", passed);
			Assert.Contains("\"friend_id\":\"88003\"", Request(output, "send_boast_point"));
		}

		/// <summary>
		/// Returns the first logged line for that API that starts with a tab and "Request: ", or an
		/// empty string if none.
		/// </summary>
		static string Request(string output, string api)
		{
			return Regex.Match(output, "api/" + api + "\n\tRequest: .*").Value;
		}
	}
}
