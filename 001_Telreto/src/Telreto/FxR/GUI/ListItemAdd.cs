using UnityEngine;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// Parent of the recycled cells of a ListControllerBase: child i shows matcher[i], and the
	/// draggable panel it sits in scrolls them.
	/// </summary>
	public class ListItemAdd : MonoBehaviour
	{
		[SerializeField]
		private UIDraggablePanel listPanel;

		public UIDraggablePanel ListPanel
		{
			get
			{
				if (listPanel == null)
				{
					listPanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
				}
				return listPanel;
			}
		}

		/// <summary>
		/// Window position of the last cell.
		/// </summary>
		public int EndPoint
		{
			get { return transform.childCount - 1; }
		}

		/// <summary>
		/// Takes the cell at child index out of its place and puts it last, so it can be reused at
		/// the other end; the caller moves its matcher entry to the end in step.
		/// </summary>
		public void ClearAt(int index)
		{
			Transform cell = transform.GetChild(index);
			cell.parent = null;
			cell.parent = transform;
		}
	}
}
