/// <summary>
/// Short name for the Global log channel.
/// </summary>
public class log : LogModule<LogModuleConfigs.Global>
{
}
