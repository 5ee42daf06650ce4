namespace StartWindows
{
    /// <summary>
    /// A window shown at a scene's start; the next one waits while this is active.
    /// </summary>
    public interface IStartWindowHandle
    {
        bool IsActive();
    }
}
