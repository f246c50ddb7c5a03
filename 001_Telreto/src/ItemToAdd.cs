/// <summary>
/// Item kinds backed by int, numbered from RUBY_1 = 0 to JUMP = 13.
/// </summary>
public enum ItemToAdd : int
{
    RUBY_1,
    RUBY_5,
    RUBY_10,
    TIME,
    BERSERK,
    MAGNET,
    RESURRECT,
    ATTACK_RAISE,
    COOLTIME_DECREASE,
    LIGHTNING,
    CHANGED_POSITION,
    INVISIBLE,
    STORY_OBJECTIVE,
    JUMP
}
