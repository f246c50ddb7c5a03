using UnityEngine;
using System.Collections;

/// <summary>
/// Tints every vertex of this object's mesh with one colour, fading from one colour to another.
/// The mesh is read from the MeshFilter on each write, because TileVisual swaps the mesh.
/// </summary>
public class VertextColorSetter : MonoBehaviour
{
	MeshFilter meshFilter;
	bool isInited;

	void Init()
	{
		if (isInited) {
			return;
		}
		isInited = true;
		meshFilter = GetComponent<MeshFilter>();
	}

	/// <summary>
	/// A new fade replaces one still running. A duration of zero or less sets to at once.
	/// </summary>
	public void AnimateColor(Color from, Color to, float duration)
	{
		Init();
		StopAllCoroutines();
		StartCoroutine(AnimateColorCoroutine(from, to, duration));
	}

	IEnumerator AnimateColorCoroutine(Color from, Color to, float duration)
	{
		float passed = 0f;
		while (passed < duration) {
			SetColor(Color.Lerp(from, to, passed / duration));
			passed += Time.deltaTime;
			yield return null;
		}
		SetColor(to);
	}

	/// <summary>
	/// Matches the mesh's current colour count, as PlaneColorSetter.SetColor does.
	/// </summary>
	void SetColor(Color color)
	{
		Mesh mesh = meshFilter != null ? meshFilter.mesh : null;
		if (mesh == null) {
			return;
		}
		Color[] colors = new Color[mesh.colors.Length];
		for (int i = 0; i < colors.Length; i++) {
			colors[i] = color;
		}
		mesh.colors = colors;
	}
}
