/*
 * Long constants for the three game modes: normal, hell and blitz.
 */
namespace Telreto.FxR
{
public class GAMEMODE
{
    public const long NORMAL = 0;              // 通常モード
    public const long HELL = 1;                // 地獄モード
    public const long BLITZ = 2;                // 電撃モード
}
}
