/// <summary>
/// Which in-game inputs apply: none, all, attack only or jump only.
/// </summary>
public enum IngameInputCondition
{
    NONE,
    ALL,
    ATTACK,
    JUMP,
}
