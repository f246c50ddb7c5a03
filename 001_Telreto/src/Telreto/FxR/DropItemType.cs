/*
 * Drop item kinds: forward, backward, box and totem, starting at FRONTWARD = 0.
 */
namespace Telreto.FxR
{
    public enum DropItemType
    {
        FRONTWARD,
        BACKWARD,
        BOX,
        TOTEM
    }
}
