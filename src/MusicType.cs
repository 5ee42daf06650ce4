/// <summary>
/// The category of music to play: action or idle.
/// </summary>
public enum MusicType
{
    action,
    idle
}
