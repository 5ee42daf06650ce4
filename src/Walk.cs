/// <summary>
/// Left and right delays for walking and running, plus room join modes, match state values and
/// event receiver groups.
/// </summary>
public struct WalkDelays
{
    public float walkDelayLeft;
    public float walkDelayRight;
    public float runDelayLeft;
    public float runDelayRight;
}

public enum JoinMode : byte
{
    Default = 0,
    CreateIfNotExists = 1,
    JoinOrRejoin = 2,
    RejoinOnly = 3
}

internal enum MatchState
{
    /// <summary>
    /// HasSymbolAndMatch is 3, which is HasSymbol 1 plus HasMatch 2.
    /// </summary>
    HasSymbol = 1,
    HasMatch = 2,
    HasSymbolAndMatch = 3
}

public enum ReceiverGroup : byte
{
    Others = 0,
    All = 1,
    MasterClient = 2
}
