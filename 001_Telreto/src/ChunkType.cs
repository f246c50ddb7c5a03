/// <summary>
/// Two chunk kinds, with Chasm fixed at zero and Ground at one.
/// </summary>
public enum ChunkType {
	Chasm = 0,
	Ground,
}
