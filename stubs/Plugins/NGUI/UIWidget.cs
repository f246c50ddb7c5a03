// Stand-in for NGUI's UIWidget (the base of labels, sprites and textures): keeps colour, pivot and
// depth; draws nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	/// <summary>
	/// Size in local units before the transform's scale. Nothing is measured, so it is one unit.
	/// </summary>
	public virtual Vector3 relativeSize
	{
		get { return Vector3.one; }
	}

	/// <summary>
	/// Offset of the bottom-left corner from the pivot as a fraction of the size: x is 0, -0.5 or
	/// -1 from left to right, y is 0, 0.5 or 1 from top to bottom.
	/// </summary>
	public Vector2 pivotOffset
	{
		get
		{
			Vector2 v = Vector2.zero;
			if (pivot == Pivot.Top || pivot == Pivot.Center || pivot == Pivot.Bottom) v.x = -0.5f;
			else if (pivot == Pivot.TopRight || pivot == Pivot.Right || pivot == Pivot.BottomRight) v.x = -1f;
			if (pivot == Pivot.Left || pivot == Pivot.Center || pivot == Pivot.Right) v.y = 0.5f;
			else if (pivot == Pivot.BottomLeft || pivot == Pivot.Bottom || pivot == Pivot.BottomRight) v.y = 1f;
			return v;
		}
	}

	public virtual void MakePixelPerfect()
	{
	}

	public virtual void MarkAsChanged()
	{
	}
}
