/*
 * Places and stretches a tile vertically so it runs from a fixed bottom up to a height taken from
 * a serialized list, and maps heights back to their list positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileSetterHeight : MonoBehaviour
{
    [SerializeField]
    float bottom = -320f;
    public float BottomHeight {
        get {
            return bottom;
        }
    }

    [SerializeField] 
    List<float> heightList = new List<float>();
    public int HeightListSize {
        get {
            return heightList.Count;
        }
    }

    /// <summary>
    /// Starts at 0, so the result is the most negative height, or 0 if no height is below 0 or the
    /// list is empty.
    /// </summary>
    public float LowestHeight {
        get {
            float lowestHeight = 0f;
            foreach (float height in heightList) {
                if (lowestHeight > height) {
                    lowestHeight = height;
                }
            }
            return lowestHeight;
        }
    }

    public void SetHeight(TileBehaviour tile, int heightIndex) {
        // Indexes at or past the end fall back to the first height.
        if (heightIndex >= heightList.Count) {
            heightIndex = 0;
        }
        float heightToSet = heightList[heightIndex];
        SetHeight(tile, heightToSet);
    }

    public void SetHeight(TileBehaviour tile, float height) {
        // The centre y is the midpoint and the y scale is the span, so a unit-tall centred mesh
        // covers bottom to height. Example: height 0 with bottom -320 gives y -160 and scale 320.
        tile.transform.position = new Vector3(tile.transform.position.x, (height + bottom)/2f, tile.transform.position.z);
        tile.transform.localScale = new Vector3(4f, height - this.bottom, 8f);
    }

    public int GetHeightIndex(float height) {
        for (int i = 0; i < heightList.Count; i++) {
            // Needs an exact float match; an unlisted height returns 0, the same as the first
            // entry.
            if (height == heightList[i]) {
                return i;
            }
        }
        return 0;
    }
}
