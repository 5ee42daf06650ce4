namespace StartWindows
{
    /// <summary>
    /// Shows its start window for location if it has one, returning its handle, else null.
    /// </summary>
    public interface IStartWindowProvider
    {
        IStartWindowHandle ShowStartWindow(StartWindowLocation location);
    }
}
