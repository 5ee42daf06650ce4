/*
 * Empty log module configuration type that tags tutorial log output.
 */
namespace LogModuleConfigs
{
	public class Tutorial : global::LogModuleConfig<Tutorial>
	{
	}
}
