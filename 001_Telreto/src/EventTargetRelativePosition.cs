/// <summary>
/// Eight target position conditions, with DONTCARE at zero as the default.
/// </summary>
public enum EventTargetRelativePosition {
	DONTCARE = 0,
	ON_GROUND,
	NOT_ON_GROUND,
	NOT_RISING,
	RISING,
	BELOW_THAN_OWNER,
	UPPER_THAN_OWNER,
	SAME_AS_OWNER,
}
