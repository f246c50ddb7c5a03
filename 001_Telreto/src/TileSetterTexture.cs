/*
 * Hands out ground sprite and decoration indexes to tiles in rotation, cycling through a fixed
 * range that starts at groundSpriteIndexStartsAt and holds groundSpriteCount values.
 */
using UnityEngine;
using Telreto;

public class TileSetterTexture : MonoBehaviour
{
    [SerializeField]
    int groundIndex;

    [SerializeField]
    int groundSpriteIndexStartsAt = 1;
    public int GroundSpriteIndexStartsAt {
        get {
            return groundSpriteIndexStartsAt;
        }
    }
    [SerializeField]
    int groundSpriteCount = 10;
    public int GroundSpriteCount {
        get {
            return groundSpriteCount;
        }
    }    

    bool isInited;

    /// <summary>
    /// Only sets its flag; there is nothing else to prepare.
    /// </summary>
    void Init() {
        if (isInited) {
            return;
        }
        isInited = true;
    }
    public void IncrementNumber() {
        Init();
        groundIndex = GetIncrementedNumber(groundIndex);
    }
    public int GetIncrementedNumber(int originalNumber) {
        int calculatedNumber = originalNumber;
        calculatedNumber++;
        // Wraps within start to start + count - 1: with start 1 and count 10, 10 becomes 1.
        if (calculatedNumber >= groundSpriteCount + groundSpriteIndexStartsAt) {
            calculatedNumber = groundSpriteIndexStartsAt;
        }
        return calculatedNumber;
    }
    public void SetTexture(TileBehaviour tile) {
        Init();
        // Chasms get sprite 0 and no decoration, yet the counter still advances, so the next solid
        // tile skips that index.
        if (!tile.IsChasm) {
            tile.SetGroundSprite(groundIndex);
            tile.SetDeco(groundIndex);
        } else {
            tile.SetGroundSprite(0);
            tile.HideDeco();
        }
        this.IncrementNumber();
    }
    /// <summary>
    /// Uses the given index and leaves the rotation unchanged.
    /// </summary>
    public void SetTextureWithIndex(TileBehaviour tile, int index) {
        Init();
        tile.SetGroundSprite(index);
        tile.SetDeco(index);
    }
}
