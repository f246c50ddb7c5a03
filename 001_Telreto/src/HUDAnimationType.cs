/// <summary>
/// Two HUD animation kinds, HP at zero and COOL at one.
/// </summary>
public enum HUDAnimationType {
	HP,
	COOL,
}
