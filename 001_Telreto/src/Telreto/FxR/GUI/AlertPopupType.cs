/*
 * Two alert popup kinds, SINGLE at zero and DOUBLE at one.
 */
namespace Telreto.FxR.GUI
{
	public enum AlertPopupType
	{
		SINGLE,
		DOUBLE
	}
}
