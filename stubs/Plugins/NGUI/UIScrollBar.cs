// Stand-in for NGUI's UIScrollBar (a draggable panel's scroll bar): keeps the drag-finished callback
// a drag would raise; there is no dragging here.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	public delegate void OnDragFinished();

	public OnDragFinished onDragFinished;
}
