/*
 * Declares the opening screen's view, which adds nothing to ViewBase.
 */
namespace Telreto.FxR.GUI
{
	public class OpeningView : ViewBase
	{
	}
}
