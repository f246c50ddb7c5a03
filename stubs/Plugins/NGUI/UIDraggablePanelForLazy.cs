// Stand-in for the game's UIDraggablePanelForLazy (the draggable panel of a UIListLazy on the same
// object): keeps the momentum and scroll bars, and keeps the clip area inside the list's bounds
// when asked; there is no dragging here.
using UnityEngine;

public class UIDraggablePanelForLazy : UIDraggablePanel
{
	public Vector3 currentMomentum = Vector3.zero;
	public float momentumAmount = 35f;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;

	/// <summary>Scrolls to the start of the list: the clip area's left and top edges meet the bounds'.</summary>
	public void ResetPosition()
	{
		UIListLazy list = GetComponent<UIListLazy>();
		UIPanel p = panel;
		if (list == null || p == null) return;
		Bounds b = list.Bounds;
		Vector4 clip = p.clipRange;
		MoveRelative(new Vector3(clip.x - (b.min.x + clip.z * 0.5f), clip.y - (b.max.y - clip.w * 0.5f), 0f));
	}

	/// <summary>
	/// Moves the panel so the clip area lies inside the list's bounds (a clip larger than the bounds
	/// meets their left and top edges). Returns whether it moved. Both ways move at once.
	/// </summary>
	public bool RestrictWithinBounds(bool instant)
	{
		UIListLazy list = GetComponent<UIListLazy>();
		UIPanel p = panel;
		if (list == null || p == null) return false;
		Bounds b = list.Bounds;
		Vector4 clip = p.clipRange;
		float shiftX = Shift(clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f, b.min.x, b.max.x, true);
		float shiftY = Shift(clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f, b.min.y, b.max.y, false);
		if (shiftX == 0f && shiftY == 0f) return false;
		MoveRelative(new Vector3(-shiftX, -shiftY, 0f));
		return true;
	}

	/// <summary>How far the clip span [min, max] must move to lie inside [boundsMin, boundsMax].</summary>
	private static float Shift(float min, float max, float boundsMin, float boundsMax, bool alignToMin)
	{
		if (max - min >= boundsMax - boundsMin) return alignToMin ? boundsMin - min : boundsMax - max;
		if (min < boundsMin) return boundsMin - min;
		if (max > boundsMax) return boundsMax - max;
		return 0f;
	}
}
