using UnityEngine;

/// <summary>
/// Cheats are available in development builds only.
/// </summary>
public static class CheatManager
{
    public static bool Enabled
    {
        get { return Debug.isDebugBuild; }
    }
}
