// Stand-in for the game's NGUI UICenterSystem (centres a draggable panel on one of its items):
// springs the panel in the parents so the item sits at the centre of the clip area.
using UnityEngine;

public class UICenterSystem : MonoBehaviour
{
	public void SetCenter(Transform target)
	{
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag == null || target == null) return;
		UIPanel panel = drag.panel;
		if (panel == null) return;

		// Position of target in the panel's local units; the objects between are taken as unscaled.
		Vector3 offset = Vector3.zero;
		for (Transform t = target; t != null && t != drag.transform; t = t.parent)
			offset += t.localPosition;

		Vector4 clip = panel.clipRange;
		Vector3 pos = drag.transform.localPosition - new Vector3(offset.x - clip.x, offset.y - clip.y, 0f);
		SpringPanel.Begin(drag.gameObject, pos, 8f);
	}
}
