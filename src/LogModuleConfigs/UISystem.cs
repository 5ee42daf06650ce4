namespace LogModuleConfigs
{
    /// <summary>
    /// Empty marker type; LogModule&lt;UISystem&gt; selects the UISystem log channel by it.
    /// </summary>
    public class UISystem : global::LogModuleConfig<UISystem>
    {
    }
}
