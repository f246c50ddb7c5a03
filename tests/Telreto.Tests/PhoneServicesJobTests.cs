using System.IO;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The phone services (push, local notifications and the background, analytics, ads, billing), run through the
	/// Player against the server stand-in; the native calls they end in are printed by the engine stand-in.
	/// </summary>
	public class PhoneServicesJobTests
	{
		static string Data(string name)
		{
			return File.ReadAllText(Path.Combine(PlayerRun.Repository, "stubs", "ApiServer", "data", name + ".json"));
		}

		[Fact]
		public void Push_RegisteredAtStart_SendsTheTokenAfterLogin()
		{
			string output = new PlayerRun().PlayFromMainPage();

			Assert.Contains("native com.google.android.gcm.GCMRegistrar.register(", output);
			Assert.Contains("\"token\":\"gcm-", output.Substring(output.IndexOf("api/reg_push_token")));
		}

		[Fact]
		public void Pause_WithApToRecover_SchedulesTheApNotice_ResumeCancelsIt()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["login"] = Data("login").Replace("\"ap\": 5", "\"ap\": 3");
			run.Answers["config"] = Data("config").Replace("\"ap_recover_use\": \"N\"", "\"ap_recover_use\": \"Y\", \"ap_recover_body\": \"AP full\"");
			string output = run.PlayFromMainPage("show", "pause", "resume");

			string paused = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("native com.telreto.notification.UnityNotification.ScheduleNotification(5002, \"FxR2\", \"AP full\"", paused);
			Assert.Contains("native com.telreto.notification.UnityNotification.CancelNotification(5002)", paused.Substring(paused.IndexOf("ScheduleNotification(5002")));
		}

		[Fact]
		public void LongPauseInTheMenus_GoesBackToTheLogin()
		{
			string output = new PlayerRun().PlayFromMainPage("show", "pause", "resume 11", "show");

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
	}
}
