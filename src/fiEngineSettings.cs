/*
 * When Process is called, sets FullInspector's root folder, its generated-code folder and its
 * local generated folder to fixed project paths.
 */
using FullInspector;

public class fiEngineSettings : fiSettingsProcessor
{
    public void Process()
    {
        fiSettings.RootDirectory = "Assets/Code/Engine/External/FullInspector2/";
        fiSettings.RootGeneratedDirectory = "Assets/Code/Project/FullInspector2_Generated/";
        fiSettings.RootLocalGeneratedDirectory = "Assets/Temp/FullInspector2_LocalGenerated/";
    }
}
