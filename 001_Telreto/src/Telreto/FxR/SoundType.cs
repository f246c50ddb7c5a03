namespace Telreto.FxR
{
	/// <summary>
	/// Sound cues are numbered implicitly from zero, so inserting an entry shifts every later
	/// value.
	/// </summary>
	public enum SoundType
	{
		BUTTON,
		CRYSTAL,
		RUBY,
		COIN,
		NORMAL_POPUP,
		LEVEL_UP_POPUP,
		GOOD_POPUP,
		LEVEL_UP,	// 7
		GAME_OVER,	// 8
		GOTCHA_1,
		/// <summary>
		/// NONE is ten rather than zero, so default(SoundType) is BUTTON.
		/// </summary>
		NONE,
		TITLE,
		MAIN,
		GOTCHA_2,
		USE_COIN,
		SCORE_NORMAL,
		SCORE_NEW_RECORD,
		GET_KEY,
		GOTCHA_EFFECT,
		ADVENTURE_LEVELUP,
	}
}
