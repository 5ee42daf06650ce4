namespace LogModuleConfigs
{
    /// <summary>
    /// Empty marker type; LogModule&lt;Application&gt; selects the Application log channel by this
    /// type alone.
    /// </summary>
    public class Application : global::LogModuleConfig<Application>
    {
    }
}
