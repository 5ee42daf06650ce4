using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Finds a scene object by its hierarchy path, "Root/Child/Grandchild", in the active scene.
/// </summary>
[Serializable]
public class GameObjectLocator
{
    public string path;

    /// <summary>
    /// The object at path, or null when there is none or, without includeInactive, when it is
    /// inactive.
    /// </summary>
    public GameObject Locate(bool includeInactive = false)
    {
        string[] parts = this.path.Split(new[] { '/' }, 2);
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            if (root.name != parts[0])
            {
                continue;
            }
            Transform found = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
            if (found != null && (includeInactive || found.gameObject.activeInHierarchy))
            {
                return found.gameObject;
            }
        }
        return null;
    }
}
