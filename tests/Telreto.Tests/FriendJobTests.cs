/*
 * Drives the friend page from the main page's friend button through PlayerRun and checks the
 * printed screens and the logged API requests. Splitting the output on "scene OutGame\n" yields
 * one piece per shown screen, so the last pieces line up with the last "show" commands, counted
 * from the end.
 */
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The game friends job from the main page's friend button (FriendPanel): requests, search by friend code.
	/// </summary>
	public class FriendJobTests
	{
		[Fact]
		public void AcceptingARequest_MovesItToTheFriendList()
		{
			string output = new PlayerRun().PlayFromMainPage("click FriendButton", "click AcceptTab", "show", "click AcceptButton", "show", "click OkButton", "click ListTab", "show");

			string[] shown = output.Split("scene OutGame\n");
			// With three shows, the last three pieces are the request tab, the screen just after
			// the accept, and the list tab.
			string requests = shown[shown.Length - 3], afterAccept = shown[shown.Length - 2], friends = shown[shown.Length - 1];
			Assert.Contains("Nickname \"Tora\"", requests);
			Assert.Contains("api/accept_game_friend", output);
			Assert.Contains("フレンド申請を承認しました。", afterAccept);
			// Once the only request is accepted, no nickname is left on that tab.
			Assert.DoesNotContain("Nickname", afterAccept);
			Assert.Contains("Nickname \"Kuma\"", friends);
			Assert.Contains("Nickname \"Tora\"", friends);
		}

		[Fact]
		public void FriendInfo_ShowsTheFriendsPartyOfThree_AndCloses()
		{
			string output = new PlayerRun().PlayFromMainPage("click FriendButton", "click Nickname", "show", "click CloseButton", "show", "click HomeButton", "show");

			string[] shown = output.Split("scene OutGame\n");
			// Index Length − 3 is the first show, taken while the friend info popup is open.
			Assert.Contains("ActorInfo \"Lv.5 弓使い\"", shown[shown.Length - 3]);
			Assert.Contains("ActorInfo \"Lv.3 魔法使い\"", shown[shown.Length - 3]);
			Assert.DoesNotContain("ArgumentOutOfRangeException", output);
			// After CloseButton the popup must be gone from the next screen.
			Assert.DoesNotContain("FriendInfoPopupPanel", shown[shown.Length - 2]);
			// The friend page shows the bars, and the bottom bar's HomeButton leads back.
			Assert.Contains("MainPanel", shown[shown.Length - 1]);
		}

		[Fact]
		public void SearchByCode_FindsTheUserAndSendsARequest()
		{
			string output = new PlayerRun().PlayFromMainPage("click FriendButton", "click SearchTab", "input Code NEKO01", "click SearchButton", "show", "click AddButton", "show");

			// The typed code must appear as social_code in the search request body.
			Assert.Contains("\"social_code\":\"NEKO01\"", output);
			Assert.Contains("Name \"Neko\"", output);
			Assert.Contains("ActorInfo \"Lv.2 剣士\"", output);
			Assert.Contains("api/social_request_game_friend", output);
			// Only the last screen is searched, so the sent-request message must come after the
			// AddButton click.
			Assert.Contains("フレンド申請を送りました。", output.Substring(output.LastIndexOf("scene OutGame\n")));
		}

		[Fact]
		public void SearchWithAnEmptyCode_IsRefused()
		{
			PlayerRun run = new PlayerRun();
			// The search request is answered with an error status, so the failure path is
			// exercised even though a request is still made.
			run.Answers["social_user_info"] = "{\"common\":{\"status\":-52}}";
			string output = run.PlayFromMainPage("click FriendButton", "click SearchTab", "click SearchButton", "show");

			// The empty code is still sent as an empty social_code; the refusal comes from the
			// answer, not from a check before the request.
			Assert.Contains("\"social_code\":\"\"", output);
			string shown = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("フレンドコードが正しくありません。", shown);
			Assert.DoesNotContain("FriendInfoPopupPanel", shown);
		}
	}
}
