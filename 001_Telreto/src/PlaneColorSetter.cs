/*
 * Sets per-vertex colors on this object's mesh, either instantly with one color, as a blend of the
 * serialized from/to arrays, or animated over time by a coroutine. Awake caches the mesh from the
 * MeshFilter, and every later write goes to its colors array.
 */
using UnityEngine;
using System.Collections;

public class PlaneColorSetter : MonoBehaviour {
    Mesh meshForThis;

    [SerializeField]
    Color[] from = new Color[4];
    [SerializeField]
    Color[] to = new Color[4];

    void Awake()
    {
        MeshFilter thisFilter = GetComponent<MeshFilter>();
        if (thisFilter == null)
        {
            return;
        }
        meshForThis = thisFilter.mesh;
    }

    public void AnimatePlaneColor( Color[] from, Color[] to, float duration )
    {
        // Stopping running coroutines first means a new animation replaces one already in progress
        // instead of competing with it.
        StopAllCoroutines();
        StartCoroutine( AnimatePlaneColorCoroutine( from, to, duration ) );
    }

    private IEnumerator AnimatePlaneColorCoroutine( Color[] from, Color[] to, float duration )
    {
        float passed = 0;
        // Each frame blends by passed/duration, then writes the exact target colors at the end. A
        // duration of 0 skips the loop and sets the target at once.
        while (passed < duration)
        {
            SetPlaneVertextColor( from, to, passed / duration );
            yield return ( passed += Time.deltaTime );
        }
        SetPlaneVertextColor(to);
    }

    void SetPlaneVertextColor( Color[] from, Color[] to, float lerpValue )
    {
        // The result always has four entries, one for each corner of the plane.
        Color[] colors = new Color[4];
        for (int i = 0; i < from.Length; i++)
        {
            colors[i] = Color.Lerp( from[i], to[i], lerpValue );
        }
        SetPlaneVertextColor(colors);
    }

    void SetPlaneVertextColor( Color[] colors )
    {
        meshForThis.colors = colors;
    }

    public void SetlerpValue( float lerpValue )
    {
        // Blends the serialized from and to arrays. Color.Lerp clamps the value to 0..1, so 0.5
        // gives the midpoint of each pair.
        Color[] colors = new Color[4];
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = Color.Lerp( from[i], to[i], lerpValue );
        }
        SetPlaneVertextColor(colors);
    }

    public void SetColor(Color color)
    {
        // Sizes the new array to match the mesh's current color count, so every existing vertex
        // entry gets the same color.
        Color[] colors = new Color[meshForThis.colors.Length];
        for (int i = 0; i < colors.Length; ++i)
        {
            colors[i] = color;
        }
        meshForThis.colors = colors;
    }

    Color[] GetColor()
    {
        var result = meshForThis.colors;
        return result;
    }
}
