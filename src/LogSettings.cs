/*
 * Holds per-generator logging entries in a settings asset. The asset is loaded from Resources
 * under the name "LogSettings" on first access and cached.
 */
using FullInspector;
using System.Collections.Generic;
using UnityEngine;

public class LogSettings : BaseScriptableObject
{
    private static LogSettings instance;
    public static LogSettings Instance
    {
        get
        {
            // Unity's bool conversion is false for a null or destroyed object, so the asset is
            // loaded again if the cached copy was unloaded.
            if (!instance)
            {
                instance = Resources.Load<LogSettings>("LogSettings");
            }
            return instance;
        }
    }

    public List<StateRandomConfig> StateRandomSettings { get; private set; }
    public bool EnableUnityRandomLog { get; private set; }

    /// <summary>
    /// An inspector button that sets Count back to zero on every entry.
    /// </summary>
    [InspectorButton]
    private void ResetRandomCount()
    {
        foreach (StateRandomConfig s in StateRandomSettings)
        {
            s.Count = 0;
        }
    }

    public class StateRandomConfig
    {
        public string Name;
        public int Count;
        public bool LogEnabled;
    }
}
