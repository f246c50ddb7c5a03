/// <summary>
/// Two viewport modes for a billboard, numbered zero and one.
/// </summary>
public enum BillboardOrientation
{
	VIEWPORT_ALIGNED,
	VIEWPORT_ORIENTED,
}
