/*
 * Checks the phone services end to end. Each test plays the Player, sometimes with server answers
 * edited from Data, and searches the printed output for API calls and the native calls the
 * services end in. Order checks take a substring from one printed call and search only after it.
 * If that first call is missing, IndexOf returns −1 and Substring throws rather than passing.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The phone services (push, local notifications and the background, analytics, ads, billing), run through the
	/// Player against the server stand-in; the native calls they end in are printed by the engine stand-in.
	/// </summary>
	public class PhoneServicesJobTests
	{
		/// <summary>
		/// Returns the data file's JSON for an API name, which the tests edit with Replace. Replace
		/// with no match changes nothing, so a reworded file quietly drops the edit.
		/// </summary>
		static string Data(string name)
		{
			return File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", name + ".json"));
		}

		[Fact]
		public void Push_RegisteredAtStart_SendsTheTokenAfterLogin_TheSwitchUnregistersAndRegisters()
		{
			// The switch is clicked twice: off, then on again.
			string output = new PlayerRun().PlayFromMainPage("click OthersButton", "click OptionButton", "click PushSwitch", "click PushSwitch");

			Assert.Contains("native com.google.android.gcm.GCMRegistrar.register(", output);
			string sent = output.Substring(output.IndexOf("api/reg_push_token"));
			Assert.Contains("\"token\":\"gcm-", sent);
			// After the unregister, all local notifications must be cancelled and push registered
			// again.
			string switched = sent.Substring(sent.IndexOf("native com.google.android.gcm.GCMRegistrar.unregister()"));
			Assert.Contains("native com.telreto.notification.UnityNotification.CancelAllNotification()", switched);
			Assert.Contains("native com.google.android.gcm.GCMRegistrar.register(", switched);
		}

		[Fact]
		public void Pause_WithApToRecover_SchedulesTheApNotice_ResumeCancelsIt()
		{
			PlayerRun run = new PlayerRun();
			// Lowers ap from 5 to 3 so there is AP left to recover, and turns the AP notice on in
			// config with its body text.
			run.Answers["login"] = Data("login").Replace("\"ap\": 5", "\"ap\": 3");
			run.Answers["config"] = Data("config").Replace("\"ap_recover_use\": \"N\"", "\"ap_recover_use\": \"Y\", \"ap_recover_body\": \"AP full\"");
			string output = run.PlayFromMainPage("show", "pause", "resume");

			string paused = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("native com.telreto.notification.UnityNotification.ScheduleNotification(5002, \"FxR2\", \"AP full\"", paused);
			// The cancel of notice 5002 must come after its schedule, within the output from the
			// last show on.
			Assert.Contains("native com.telreto.notification.UnityNotification.CancelNotification(5002)", paused.Substring(paused.IndexOf("ScheduleNotification(5002")));
		}

		[Fact]
		public void LongPauseInTheMenus_GoesBackToTheLogin()
		{
			// resume 601 stands for a long pause in the menus. After it, api/gateway is called
			// again and the last screen is the login.
			string output = new PlayerRun().PlayFromMainPage("show", "pause", "resume 601", "show");

			string resumed = output.Substring(output.IndexOf("MainPanel"));
			Assert.Contains("api/gateway", resumed);
			Assert.Contains("LoginPanel", resumed.Substring(resumed.LastIndexOf("scene OutGame\n")));
		}

		[Fact]
		public void Analytics_EventsReachTheBindingAndTheFoxBridge()
		{
			string output = new PlayerRun().PlayFromMainPage();

			Assert.Contains("StatisticsManager => Event: enter_main", output);
			Assert.Contains("native FoxPlugin.sendLtv(2963)", output);
		}

		[Fact]
		public void Offers_TheGachaPagesFreeCrystalButton_LaunchesTheOfferWall()
		{
			string output = new PlayerRun().PlayFromMainPage("click GotchaButton", "click FreeCrystalButton");

			Assert.Contains("native MetapsPluginAndroid.initialize(", output);
			Assert.Contains("native MetapsPluginAndroid.launchOfferWall(\"1001\"", output);
		}

		[Fact]
		public void DormancyNotice_AtLogin_FallsBackToSevenDays_AndFollowsTheRebootSwitch()
		{
			PlayerRun run = new PlayerRun();
			// dormancy_duration is not a number here, so the notice falls back to seven days: 7 ×
			// 86400 × 1000 = 604800000 ms.
			run.Answers["config"] = Data("config").Replace("\"dormancy_use\": \"N\"", "\"dormancy_use\": \"Y\", \"dormancy_body\": \"Come back\", \"dormancy_duration\": \"soon\", \"android_reboot_reschedule\": \"Y\"");
			long before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			string output = run.PlayFromMainPage();

			Match schedule = Regex.Match(output, "native com.telreto.notification.UnityNotification.ScheduleNotification\\(5000, \"FxR2\", \"Come back\", \"Come back\", (\\d+)\\)");
			Assert.True(schedule.Success);
			// The scheduled time is compared with before in milliseconds. The extra 120000 ms
			// covers the time from taking before to the schedule call.
			Assert.InRange(long.Parse(schedule.Groups[1].Value) - before, 604800000L, 604800000L + 120000L);
			Assert.Contains("native com.telreto.notification.UnityNotification.SetRebootScheduler(True)", output);
		}
	}
}
