/// <summary>
/// Byte-sized matchmaking modes: fill room, serial matching or random matching.
/// </summary>
public enum MatchmakingMode : byte
{
    FillRoom,
    SerialMatching,
    RandomMatching
}
