// Stand-in for NGUI's UIGrid (lays its children out in a row or a column): places the active
// children one cell apart, in child order or in the order of the given comparison.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>Order the list passes to Reposition; null keeps the child order.</summary>
	public Comparison<Transform> SortBySorter;

	public void Start()
	{
		Reposition(SortBySorter);
	}

	/// <summary>Horizontal puts child i at x = i * cellWidth, vertical at y = -i * cellHeight.</summary>
	public void Reposition(Comparison<Transform> sorter)
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.gameObject.activeSelf) children.Add(child);
		}
		if (sorter != null) children.Sort(sorter);

		for (int i = 0; i < children.Count; i++)
		{
			float z = children[i].localPosition.z;
			if (arrangement == Arrangement.Horizontal)
				children[i].localPosition = new Vector3(cellWidth * i, 0f, z);
			else
				children[i].localPosition = new Vector3(0f, -cellHeight * i, z);
		}
	}
}
