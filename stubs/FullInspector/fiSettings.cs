// Stand-in for FullInspector's fiSettings: global settings, adjusted on first use by every fiSettingsProcessor.
using System;
using System.Linq;

namespace FullInspector
{
    public static class fiSettings
    {
        public static string RootDirectory = "Assets/FullInspector2/";
        public static string RootGeneratedDirectory;
        public static string RootLocalGeneratedDirectory;

        static fiSettings()
        {
            // Only types in the assembly that declares fiSettingsProcessor are searched in this
            // stub, whereas Full Inspector also looks through the other loaded assemblies.
            var processors = typeof(fiSettingsProcessor).Assembly.GetTypes()
                .Where(t => typeof(fiSettingsProcessor).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (var type in processors)
                ((fiSettingsProcessor)Activator.CreateInstance(type)).Process();
        }
    }
}
