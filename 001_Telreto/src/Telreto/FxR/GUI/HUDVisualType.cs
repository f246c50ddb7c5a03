/*
 * HUD visual styles, with NORMAL at zero followed by OUTLINE and SHADOW.
 */
namespace Telreto.FxR.GUI
{
	public enum HUDVisualType 
	{
		NORMAL = 0,
		OUTLINE,
		SHADOW,
	}
}
