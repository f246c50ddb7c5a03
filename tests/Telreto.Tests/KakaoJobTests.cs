using System.IO;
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

		static PlayerRun Korean()
		{
			PlayerRun run = new PlayerRun();
			run.Resources = Path.Combine(PlayerRun.Repository, "Resources_ko_KR") + Path.PathSeparator + run.Resources;
			return run;
		}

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

			Assert.Contains("\"token\":\"kakao-test-token\"", output.Substring(output.IndexOf("api/login")));
			string shown = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("MainPanel", shown);
			Assert.Contains("userName \"Tokki\"", shown);
		}

		[Fact]
		public void KakaoLogin_NotJoined_Joins()
		{
			PlayerRun run = Korean();
			run.Answers["login"] = "{\"common\":{\"status\":-7}}";
			string output = PlayKakao(run);

			Assert.Contains("api/join\n", output.Substring(output.IndexOf("api/login")));
		}
	}
}
