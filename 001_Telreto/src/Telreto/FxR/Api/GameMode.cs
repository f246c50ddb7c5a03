namespace Telreto.FxR.Api
{
	/// <summary>
	/// Game mode ids as sent to the server ("game_mode"), the same as GAMEMODE and
	/// SettingStorage.GameModeCode.
	/// </summary>
	public class GameMode
	{
		public const long NORMAL = GAMEMODE.NORMAL;
		public const long HELL = GAMEMODE.HELL;
		public const long BLITZ = GAMEMODE.BLITZ;

		public const long NORMAL_MODE = GAMEMODE.NORMAL;
		public const long HELL_MODE = GAMEMODE.HELL;

		public enum GameModeType
		{
			Normal = (int)GAMEMODE.NORMAL,
			Hell = (int)GAMEMODE.HELL,
			Blitz = (int)GAMEMODE.BLITZ
		}
	}
}
