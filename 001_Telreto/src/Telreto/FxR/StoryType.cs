namespace Telreto.FxR
{
	public enum StoryType
	{
		/// <summary>
		/// DEFAULT is 0, so an unset story type is DEFAULT.
		/// </summary>
		DEFAULT,
		EVENT,
		SPECIAL,
		WEEKLY,
		MONTHLY,
		COLLABO,
	}
}
