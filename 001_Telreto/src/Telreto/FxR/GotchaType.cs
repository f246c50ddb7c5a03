/*
 * Gotcha result kinds; EMPTY is zero, so an unset value reads as empty.
 */
namespace Telreto.FxR
{
    public enum GotchaType
    {
        EMPTY,
        ACTOR,
        WEAPON,
        ITEM_BERSERK,
        ITEM_REVIVAL
    }
}
