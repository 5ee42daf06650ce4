namespace Balance
{
    /// <summary>
    /// A window in a building wall; it keeps its own availability instead of following the room.
    /// </summary>
    public class WindowProps : CommonProps
    {
    }
}
