/// <summary>
/// Three billboard attach points, from FOOT (zero) to HEAD (two).
/// </summary>
public enum BillboardAttachPosition
{
	FOOT,
	CENTER,
	HEAD
}
