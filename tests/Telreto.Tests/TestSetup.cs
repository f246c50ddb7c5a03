using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in is static, so test classes must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telreto.Tests
{
	/// <summary>
	/// Points the engine's prefs file and Resources root at a fresh temp folder, once, before any test
	/// runs, so no test touches a real folder. The folder goes when the process ends.
	/// </summary>
	static class TestSetup
	{
		public static string Folder;

		[ModuleInitializer]
		internal static void Init()
		{
			Folder = Path.Combine(Path.GetTempPath(), "TelretoTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			Environment.SetEnvironmentVariable("TELRETO_DATA_DIR", Path.Combine(Folder, "Data"));
			Environment.SetEnvironmentVariable("TELRETO_RESOURCES", Path.Combine(Folder, "Resources"));
			AppDomain.CurrentDomain.ProcessExit += delegate { Directory.Delete(Folder, true); };
		}
	}
}
