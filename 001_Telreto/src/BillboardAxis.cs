/// <summary>
/// Three billboard axis modes, numbered from zero to two.
/// </summary>
public enum BillboardAxis
{
	SCREEN_ALIGHNED,
	WORLD_ALIGNED,
	AXIAL_ORIGINAL
}
