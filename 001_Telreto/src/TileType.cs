/// <summary>
/// Four tile kinds, LEFT through CHASM, numbered zero to three.
/// </summary>
public enum TileType {
	LEFT,
	RIGHT,
	MIDDLE,
	CHASM
}
