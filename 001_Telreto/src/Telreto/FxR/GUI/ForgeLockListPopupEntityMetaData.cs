/*
 * Metadata type for the lock list popup, adding nothing to PopupEntityMetaData.
 */
namespace Telreto.FxR.GUI
{
	public class ForgeLockListPopupEntityMetaData : PopupEntityMetaData {
	}
}
