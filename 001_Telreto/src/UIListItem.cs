/*
 * On release, turns back on every collider in the list unless Skip has been set.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIListItem : MonoBehaviour
{
	bool skip;

	[SerializeField] List<Collider> colliders = new List<Collider>();

	public bool Skip {
		set {
			skip = value;
		}
	}

	public void OnPress(bool isDown)
	{
		if (!isDown && !skip)
		{
			foreach (Collider col in colliders)
			{
				col.enabled = true;
			}
		}
	}
}
