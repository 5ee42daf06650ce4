using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene-level helpers: instantiation into the active scene and its name.
/// </summary>
public static class Scene
{
    public static string ActiveSceneName
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    public static T Instantiate<T>(T original) where T : Object
    {
        return Object.Instantiate(original);
    }

    public static T Instantiate<T>(Balance.AssetRef<T> original) where T : Object
    {
        return Object.Instantiate(original.asset);
    }
}
