// Stand-in for Unity's Application and the device facts (platform, language, screen, system info,
// vibration) as plain values. Level loading and quitting go to hooks the host sets.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsWebPlayer = 5, WindowsEditor = 7,
		IPhonePlayer = 8, Android = 11
	}

	public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23, Unknown = 42 }

	public static class Application
	{
		/// <summary>
		/// WindowsEditor: the game's editor/desktop paths are the ones that work without a phone (no
		/// Android Java calls, no iOS plug-ins; ResourceManager.BasePath builds a file path from dataPath).
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.WindowsEditor;

		public static SystemLanguage systemLanguage = SystemLanguage.Japanese;

		public static int targetFrameRate { get; set; }

		/// <summary>Called with the level's name when a level is loaded; it creates what that level holds.</summary>
		public static Action<string> SceneLoader;

		/// <summary>Called by Quit; without it Quit ends the process.</summary>
		public static Action QuitHandler;

		public static string loadedLevelName = "";

		/// <summary>The folder of the Resources root, with an "Assets" folder name, written with '/'.</summary>
		public static string dataPath
		{
			get { return Path.Combine(Path.GetDirectoryName(Resources.Root), "Assets").Replace('\\', '/'); }
		}

		/// <summary>TELRETO_DATA_DIR, or a "Telreto" folder in the system temp folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				string directory = Environment.GetEnvironmentVariable("TELRETO_DATA_DIR");
				if (string.IsNullOrEmpty(directory)) directory = Path.Combine(Path.GetTempPath(), "Telreto");
				Directory.CreateDirectory(directory);
				return directory;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string directory = Path.Combine(persistentDataPath, "Cache");
				Directory.CreateDirectory(directory);
				return directory;
			}
		}

		/// <summary>The level is loaded at the end of the frame (see PlayerLoop).</summary>
		public static void LoadLevel(string name) { PlayerLoop.RequestLevel(name, null); }

		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation operation = new AsyncOperation();
			PlayerLoop.RequestLevel(name, operation);
			return operation;
		}

		/// <summary>Sends OnApplicationQuit to the scene, then calls QuitHandler, or ends the process.</summary>
		public static void Quit()
		{
			PlayerLoop.ApplicationQuitting();
			if (QuitHandler != null) QuitHandler();
			else Environment.Exit(0);
		}

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class Screen
	{
		public static int width = 640;
		public static int height = 960;
	}

	public static class SystemInfo
	{
		public static string deviceModel = "Telreto Player";
		public static string deviceUniqueIdentifier = "telreto-player-device";
		public static string operatingSystem = Environment.OSVersion.ToString();
	}

	public static class Handheld
	{
		public static void Vibrate() { }
	}
}
