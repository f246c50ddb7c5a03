/// <summary>
/// End reasons, each with an explicit value from zero to four.
/// </summary>
public enum EndReason {
	UNKNOWN = 0,
	TIME_OVER = 1,
	USER_END = 2,
	DIE_ALL = 3,
	DIE_FALL = 4,
}
