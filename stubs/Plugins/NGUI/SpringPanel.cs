// Stand-in for NGUI's SpringPanel (springs a draggable panel to a position): jumps to the target at
// once, moving the clip range the other way so the clipped window stays put, and raises onFinished
// on the next Update.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;

		Transform t = go.transform;
		Vector3 delta = pos - t.localPosition;
		UIPanel panel = go.GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector4 clip = panel.clipRange;
			clip.x -= delta.x;
			clip.y -= delta.y;
			panel.clipRange = clip;
		}
		t.localPosition = pos;
		sp.enabled = true;
		return sp;
	}

	public void Update()
	{
		enabled = false;
		if (onFinished != null) onFinished();
	}
}
