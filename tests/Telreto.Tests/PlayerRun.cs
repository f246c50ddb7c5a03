using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// One start of the Player (the game as a user runs it) against the server stand-in on a free port, driven by
	/// typed commands. Play again on the same run to restart the game with the prefs it kept; Answers replaces the
	/// server's data file of an API name (its whole text, e.g. a refusal {"common":{"status":-3}}).
	/// </summary>
	public sealed class PlayerRun
	{
		/// <summary>The checkout this file was built from (two folders up from tests/Telreto.Tests).</summary>
		public static readonly string Repository = FindRepository();

		public readonly Dictionary<string, string> Answers = new Dictionary<string, string>();
		/// <summary>Files added to the server's data folder by their path there (e.g. a resource bundle it serves by GET).</summary>
		public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
		public string Prefs = Path.Combine(TestSetup.Folder, Guid.NewGuid().ToString("N"), "Prefs");
		public string Resources = Path.Combine(Repository, "Resources");
		/// <summary>Above 0, the server stand-in is not running for the first ServerAfter commands, the last of them a
		/// show: it starts once that screen is printed.</summary>
		public int ServerAfter;
		int port;

		/// <summary>A new player's way from the start to the main page: terms, join, the join's and the server's notices.</summary>
		public static readonly string[] ToMainPage = { "click OkButton", "click JoinButton", "input Nickname Hana", "click SubmitButton", "click OkButton", "click OkButton" };

		/// <summary>Plays a new player to the main page, then the commands.</summary>
		public string PlayFromMainPage(params string[] commands)
		{
			string[] all = new string[ToMainPage.Length + commands.Length];
			ToMainPage.CopyTo(all, 0);
			commands.CopyTo(all, ToMainPage.Length);
			return Play(all);
		}

		/// <summary>Starts the Player, types the commands and quit, and returns all it printed.</summary>
		public string Play(params string[] commands)
		{
			string data = Path.Combine(Repository, "stubs", "ApiServer", "data");
			if (Answers.Count > 0 || Files.Count > 0)
			{
				string copy = Path.Combine(TestSetup.Folder, Guid.NewGuid().ToString("N"));
				foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
				{
					string target = Path.Combine(copy, Path.GetRelativePath(data, file));
					Directory.CreateDirectory(Path.GetDirectoryName(target));
					File.Copy(file, target);
				}
				foreach (KeyValuePair<string, string> answer in Answers)
				{
					string target = Path.Combine(copy, answer.Key + ".json");
					Directory.CreateDirectory(Path.GetDirectoryName(target));
					File.WriteAllText(target, answer.Value);
				}
				foreach (KeyValuePair<string, byte[]> file in Files) File.WriteAllBytes(Path.Combine(copy, file.Key), file.Value);
				data = copy;
			}
			if (port == 0)
			{
				// One port for all the plays of a run: the stored account is kept per server address.
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			HttpListener server = ServerAfter > 0 ? null : ApiServer.Program.Start(port, data);
			try
			{
				ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" http://127.0.0.1:" + port);
				start.RedirectStandardInput = true;
				start.RedirectStandardOutput = true;
				start.Environment["TELRETO_DATA_DIR"] = Prefs;
				start.Environment["TELRETO_RESOURCES"] = Resources;
				using (Process player = Process.Start(start))
				{
					StringBuilder output = new StringBuilder();
					for (int i = 0; i < commands.Length; i++)
					{
						player.StandardInput.WriteLine(commands[i]);
						if (i + 1 != ServerAfter) continue;
						player.StandardInput.Flush();
						string line;
						do output.Append(line = player.StandardOutput.ReadLine()).Append('\n');
						while (line != null && (!line.StartsWith("scene ") || line.EndsWith(" loaded")));
						server = ApiServer.Program.Start(port, data);
					}
					player.StandardInput.WriteLine("quit");
					output.Append(player.StandardOutput.ReadToEnd());
					Assert.True(player.WaitForExit(120000));
					return output.ToString();
				}
			}
			finally
			{
				if (server != null) server.Stop();
			}
		}

		/// <summary>What the output printed from its last screen of the menus on (the last show of the OutGame scene).</summary>
		public static string LastScreen(string output)
		{
			return output.Substring(output.LastIndexOf("scene OutGame\n"));
		}

		static string FindRepository([CallerFilePath] string source = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", ".."));
		}
	}
}
