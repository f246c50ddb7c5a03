// Stand-in for NGUI's UIPanel (the widget batcher and clipper): keeps the clipping mode and clip
// range; draws nothing.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

	/// <summary>Clip area in the panel's local units: centre in x, y and size in z, w.</summary>
	public Vector4 clipRange;

	/// <summary>Rebuilds the panel after a font atlas change; there is nothing to rebuild here.</summary>
	public void LateUpdateForFont()
	{
	}
}
