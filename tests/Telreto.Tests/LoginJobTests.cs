using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The login job as a user runs it: the Player (the start) against the server stand-in, driven by
	/// typed commands, from the intro through the terms, the join and the data loading.
	/// </summary>
	public class LoginJobTests
	{
		static readonly string Repository = FindRepository();

		const string Terms = "click OkButton";
		const string Join = "click JoinButton";

		[Fact]
		public void Join_LoadsTheUserAndOpensTheMainPage()
		{
			string output = Play(null, Terms, Join, "input Nickname Hana", "click SubmitButton", "click OkButton", "click OkButton", "show");

			string shown = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("MainPanel", shown);
			Assert.Contains("userName \"Usagi\"", shown);
			Assert.Contains("rubyLabel \"1200\"", shown);
			Assert.Contains("crystalLabel \"30\"", shown);
		}

		[Fact]
		public void Join_WithAnEmptyNickname_IsRefusedBeforeTheServerIsAsked()
		{
			string output = Play(null, Terms, Join, "click SubmitButton", "show");

			string shown = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("AlertPopupPanel", shown);
			Assert.Contains("ニックネームは1～8文字で入力してください。", shown);
			Assert.DoesNotContain("api/join_telreto", output);
		}

		[Fact]
		public void InvalidAuth_ShowsTheErrorAndGoesBackToTheIntro()
		{
			string output = Play("{\"common\":{\"status\":-3,\"msg\":\"invalid auth\"}}", Terms, Join, "input Nickname Hana", "click SubmitButton", "click OkButton", "show", "click OkButton");

			string afterError = output.Substring(output.IndexOf("api/adventure_level_info"));
			Assert.Contains("認証エラー", afterError);
			Assert.Contains("scene Intro loaded", afterError.Substring(afterError.IndexOf("認証エラー")));
			Assert.DoesNotContain("MainPanel", output);
		}

		/// <summary>
		/// Runs the Player against the server stand-in on a free port with a fresh prefs folder and
		/// returns what it printed. A refusal, where given, is the server's answer to adventure_level_info.
		/// </summary>
		static string Play(string refusal, params string[] commands)
		{
			string folder = Path.Combine(TestSetup.Folder, Guid.NewGuid().ToString("N"));
			string data = Path.Combine(Repository, "stubs", "ApiServer", "data");
			if (refusal != null)
			{
				Directory.CreateDirectory(folder);
				foreach (string file in Directory.GetFiles(data)) File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
				File.WriteAllText(Path.Combine(folder, "adventure_level_info.json"), refusal);
				data = folder;
			}
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			HttpListener server = ApiServer.Program.Start(port, data);
			try
			{
				ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" http://127.0.0.1:" + port);
				start.RedirectStandardInput = true;
				start.RedirectStandardOutput = true;
				start.Environment["TELRETO_DATA_DIR"] = Path.Combine(folder, "Prefs");
				start.Environment["TELRETO_RESOURCES"] = Path.Combine(Repository, "Resources");
				using (Process player = Process.Start(start))
				{
					foreach (string command in commands) player.StandardInput.WriteLine(command);
					player.StandardInput.WriteLine("quit");
					string output = player.StandardOutput.ReadToEnd();
					Assert.True(player.WaitForExit(120000));
					return output;
				}
			}
			finally
			{
				server.Stop();
			}
		}

		/// <summary>The checkout this file was built from (two folders up from tests/Telreto.Tests).</summary>
		static string FindRepository([CallerFilePath] string source = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", ".."));
		}
	}
}
