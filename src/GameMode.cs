/// <summary>
/// The mode names that callers compare TownMng.game_mode with: each of them is the normal time (WaveType.Normal),
/// neither a boss fight nor a defense stage.
/// </summary>
public static class GameMode
{
    public const WaveType Normal = WaveType.Normal;
    public const WaveType PvE = WaveType.Normal;
    public const WaveType Game = WaveType.Normal;
    public const WaveType Training = WaveType.Normal;
    public const WaveType build = WaveType.Normal;
}
