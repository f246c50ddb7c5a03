/// <summary>
/// Seven game phases; PLAY is zero, so it is the default value.
/// </summary>
public enum GamePhase
{
    PLAY,
    STOP,
    GAMEOVER,
    TIMEOVER,
    FINAL,
    TELEPORT,
    DIALOG
}
