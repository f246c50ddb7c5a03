using System;

namespace Player
{
	/// <summary>
	/// The start: `Player <server url>` loads the first scene, runs the frame loop and reads commands
	/// from standard input (see Game.Execute).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: Player <server url>   e.g. Player http://127.0.0.1:8080");
				return 2;
			}
			Game.Start(args[0]);
			Console.Out.Write(Game.Settle());
			string line;
			while (!Game.HasQuit && (line = Console.ReadLine()) != null)
			{
				Console.Out.Write(Game.Execute(line));
				Console.Out.Flush();
			}
			return 0;
		}
	}
}
