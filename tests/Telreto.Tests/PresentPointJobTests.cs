/*
 * Plays the present points menu, a run with a game friend and the coupon popup through the Player,
 * some with edited server answers. Checks the screens, the API request bodies and the quest
 * progress a box draw sends. Screens are found by splitting the output on the OutGame scene header
 * and counting shows from the start.
 */
using System.IO;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The present points job from the others menu (PresentPointPopupPanel) and its box draw (which quest progress counts), the present points sent to a game friend from a run's result page, and the coupon popup there.
	/// </summary>
	public class PresentPointJobTests
	{
		[Fact]
		public void ABoxDrawn_ShowsTheAwardAndItsBalance()
		{
			PlayerRun run = new PlayerRun();
			// Raises present_point from 3 to 23 and adds a q_box quest that counts Present_gotcha,
			// needing 3 draws starting from 0.
			run.Answers["login"] = File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", "login.json")).Replace("\"present_point\": 3,", "\"present_point\": 23,")
				.Replace("\"quests\": {", "\"quests\": { \"q_box\": { \"id\": \"q_box\", \"activated\": true, \"objective\": { \"Present_gotcha\": { \"order\": \"More\", \"value\": 3, \"increasing\": true } }, \"progress\": { \"Present_gotcha\": { \"value\": 0 } } },");
			string output = run.PlayFromMainPage("click OthersButton", "click PresentButton", "show", "click ReceiveButton", "click Box1", "show");

			string[] shown = output.Split("scene OutGame\n");
			// 23 points make 2 boxes of 10 with 3 left over, shown as 3 / 10 and Receivable 2.
			Assert.Contains("Point \"3 / 10\"", shown[1]);
			Assert.Contains("Receivable \"2\"", shown[1]);
			Assert.Contains("api/present_point_gotcha", output);
			Assert.Contains("Title \"ルビー 300個 獲得!\"", shown[2]);
			Assert.Contains("rubyLabel \"1500\"", shown[2]);
			// One draw counts as one present_gotcha toward q_box, sent with quest_progress_update.
			Assert.Contains("\"quest_progress\":{\"q_box\":{\"present_gotcha\":1}}", output.Substring(output.IndexOf("api/quest_progress_update")));
		}

		[Fact]
		public void ARunWithAGameFriend_SendsHimPresentPointsFromTheResultPage()
		{
			string output = new PlayerRun().PlayFromMainPage("click NormalStartButton", "click NormalButton", "click Row(Clone)#3", "click GetSetButton", "frames 30",
				"click PauseButton", "click MainButton", "show");

			Assert.Contains("\"friend_id\":\"1002\"", output.Substring(output.IndexOf("api/send_present_point")));
			Assert.Contains("Message \"Kumaさんにプレゼントポイントを送りました\"", PlayerRun.LastScreen(output));
		}

		[Fact]
		public void TooFewPoints_LeaveTheBoxesShut()
		{
			string output = new PlayerRun().PlayFromMainPage("click OthersButton", "click PresentButton", "show");

			// With the default 3 points, no box can be received and the receive button is grey.
			Assert.Contains("Receivable \"0\"\n                ReceiveButton [common_button_grey]", output.Substring(output.LastIndexOf("scene OutGame\n")));
		}

		[Fact]
		public void Coupon_AcceptedOrRefused()
		{
			string output = new PlayerRun().PlayFromMainPage("click OthersButton", "click CouponButton", "input Code SPRING2026", "click SubmitButton", "show");
			PlayerRun run = new PlayerRun();
			run.Answers["input_coupon"] = "{\"common\":{\"status\":-25}}";
			// A second run with its own prefs reaches the coupon popup by the ruby button and
			// submits an empty code. The server refuses it with status −25, which shows the
			// refusal message.
			string refused = run.PlayFromMainPage("click RubyButton", "click CouponButton", "click SubmitButton", "show");

			Assert.Contains("\"coupon\":\"SPRING2026\"", output);
			Assert.Contains("クーポンを使いました。", output.Substring(output.LastIndexOf("scene OutGame\n")));
			Assert.Contains("\"coupon\":\"\"", refused);
			Assert.Contains("このクーポンは使えません。", refused.Substring(refused.LastIndexOf("scene OutGame\n")));
		}
	}
}
