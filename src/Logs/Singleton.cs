namespace Logs.Internal
{
    /// <summary>
    /// One shared instance per type, created on first use. Holds the settings of each log module.
    /// </summary>
    public class Singleton<T> : global::Singleton<T> where T : class, new()
    {
    }
}
