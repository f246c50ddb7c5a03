/*
 * Plays the mailbox from the main page through the Player and reads the printed screens, then
 * checks PresentModel on its own for sender type, award type and the expiry countdown. The screen
 * tests split the output on the OutGame scene header and count back from the end, so the last
 * parts are the last screens shown.
 */
using System.Collections;
using System.IO;
using Telreto.FxR;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The mailbox job from the main page's mail button (MessagePanel), and the present expiry it rests on.
	/// </summary>
	public class MessageJobTests
	{
		[Fact]
		public void ReceiveOneThenAll_AddsTheRewardsAndEmptiesTheList()
		{
			string output = new PlayerRun().PlayFromMainPage("show", "click MailBoxButton", "show", "click ReceiveButton", "click OkButton", "click ReceiveAllButton", "show", "click OkButton", "click HomeButton", "show");

			// Four shows give five parts. Counting back from the end, they are the mailbox before
			// receiving, the mailbox after Receive All and the main page after Home.
			string[] shown = output.Split("scene OutGame\n");
			string before = shown[shown.Length - 3], after = shown[shown.Length - 2];
			Assert.Contains("MessageBadge\n            Label \"3\"", output);
			Assert.Contains("Message \"運営からのプレゼント: ルビー500\"", before);
			Assert.Contains("Left \"4時間 残り\"", before);
			Assert.Contains("\"present_id\":1", output);
			Assert.Contains("\"except_for_ap\":0", output);
			Assert.Contains("Count \"1 / 100\"", after);
			Assert.DoesNotContain("ルビー500", after);
			Assert.Contains("プレゼントを受け取りました。", after);
			// Rubies rise by the 500 named in the received present's message. A 300 award leads to
			// 1500 in PresentPointJobTests, which puts the start at 1200.
			Assert.Contains("rubyLabel \"1700\"", after);
			Assert.Contains("MessageBadge\n            Label \"1\"", shown[shown.Length - 1]);
		}

		[Fact]
		public void EventNoticeAfterLogin_ThenAVoteFromItsMessage()
		{
			PlayerRun run = new PlayerRun();
			// Inserts the vote-ticket flag into the login answer just before the nickname key. If
			// that text is reworded, Replace finds nothing and the flag is silently not added.
			run.Answers["login"] = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "login.json")).Replace("\"nickname\"", "\"event_win_13_vote_ticket\": true, \"nickname\"");
			run.Answers["refresh_presents"] = "{\"presents\": [{\"id\": 7, \"from\": \"telreto\", \"type\": \"yg_win_13_ticket\", \"amount\": 1, \"timeout\": 86400}], \"present_count\": 1}";
			string output = run.PlayFromMainPage("show", "click CloseButton", "click MailBoxButton", "click BVoteButton", "show", "click VoteButton", "show");

			string[] shown = output.Split("scene OutGame\n");
			Assert.Contains("Description \"投票イベント開催中!", shown[shown.Length - 3]);
			Assert.Contains("チームBに投票しますか?", shown[shown.Length - 2]);
			Assert.Contains("\"team\":\"B\"", output);
			Assert.Contains("チームBに投票しました!", shown[shown.Length - 1]);
			// The ticket was the only present, so no mail item is left once the vote is sent.
			Assert.DoesNotContain("MessageItem", shown[shown.Length - 1]);
		}

		[Theory]
		[InlineData("telreto", 10, 4, PresentModel.SenderTypeEnum.Telreto, 6)]
		[InlineData("1002", 3, 4, PresentModel.SenderTypeEnum.Friend, -1)]
		public void Present_SenderAndExpiry(string from, double timeout, double passed, PresentModel.SenderTypeEnum sender, double left)
		{
			PresentModel present = new UnityEngine.GameObject("present").AddComponent<PresentModel>();
			present.Init(new Hashtable { { "id", 1.0 }, { "from", from }, { "type", "money" }, { "amount", 5.0 }, { "timeout", timeout } });
			int ticks = 0;
			present.OnTimerChanged += delegate { ticks++; };

			// 10 − 4 leaves 6, and 3 − 4 leaves −1, so the timer goes below zero. The single
			// update raises OnTimerChanged once.
			present.UpdateExpireTimer(passed);

			Assert.Equal(sender, present.SenderType);
			Assert.Equal(AwardTypeEnum.Money, present.AwardType);
			Assert.Equal(left, present.ExpireTimer);
			Assert.Equal(1, ticks);
		}
	}
}
