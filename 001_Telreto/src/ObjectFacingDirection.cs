/// <summary>
/// Two horizontal facing directions, with LEFT at zero.
/// </summary>
public enum ObjectFacingDirection
{
	LEFT,
	RIGHT
}
