/*
 * Typed long accessor over the popup metadata's "prv_score" entry.
 */
namespace Telreto.FxR.GUI
{
	public class BoastToFriendPopupEntityMetaData : PopupEntityMetaData
	{
		public long PrvScore {
			get { return (long)this["prv_score"]; }
			set { this["prv_score"] = value; }
		}
	}
}
