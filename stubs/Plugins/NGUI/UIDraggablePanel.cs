// Stand-in for NGUI's UIDraggablePanel (a scrollable clipped panel): keeps the drag callbacks a drag
// would raise and moves the panel by code; there is no dragging here.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragNotification();

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	/// <summary>
	/// Moves the panel by relative and its clip range the other way, so the clipped window stays
	/// where it is and only the content scrolls.
	/// </summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p == null) return;
		Vector4 clip = p.clipRange;
		clip.x -= relative.x;
		clip.y -= relative.y;
		p.clipRange = clip;
	}
}
