/*
 * Global log channel, used by Logger's own i, w and e.
 */
namespace LogModuleConfigs
{
    public class Global : global::LogModuleConfig<Global>
    {
    }
}
