using UnityEngine;

/// <summary>
/// Object of which each scene holds at most one. SceneInstance logs an error when the scene has
/// none; SceneInstanceSilent just returns null.
/// </summary>
public class SceneObj<T> : MonoBehaviour where T : SceneObj<T>
{
    private static T sceneInstance;

    public static T SceneInstance
    {
        get
        {
            T found = SceneInstanceSilent;
            if (found == null)
            {
                LogModule<LogModuleConfigs.Global>.e("No {0} in scene", typeof(T).Name);
            }
            return found;
        }
    }

    public static T SceneInstanceSilent
    {
        get
        {
            if (sceneInstance == null)
            {
                sceneInstance = Object.FindObjectOfType<T>();
            }
            return sceneInstance;
        }
    }

    protected virtual void OnDestroy()
    {
        if (sceneInstance == this)
        {
            sceneInstance = null;
        }
    }
}
