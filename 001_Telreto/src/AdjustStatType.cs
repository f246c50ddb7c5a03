/// <summary>
/// Enumerates seven stat kinds, NONE through SCORE_HP, numbered from zero.
/// </summary>
public enum AdjustStatType {
	NONE,
	SCORE,
	STOP_COMBO,
	COMBO,
	GOLDS,
	TIME,
	SCORE_HP,
}
