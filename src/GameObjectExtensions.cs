using UnityEngine;

public static class GameObjectExtensions
{
    public static void SetActive(this Component component, bool value)
    {
        component.gameObject.SetActive(value);
    }

    /// <summary>
    /// parent may be a GameObject, any component of it, or null for the scene root. The world
    /// position is kept, as with Transform.SetParent.
    /// </summary>
    public static void SetParent(this GameObject gameObject, Object parent)
    {
        gameObject.transform.SetParent(ParentTransform(parent));
    }

    public static void SetParent(this Component component, Object parent)
    {
        component.transform.SetParent(ParentTransform(parent));
    }

    private static Transform ParentTransform(Object parent)
    {
        GameObject parentObject = parent as GameObject;
        if (parentObject != null)
        {
            return parentObject.transform;
        }
        Component parentComponent = parent as Component;
        return parentComponent != null ? parentComponent.transform : null;
    }

    public static void SetActiveChildren(this GameObject gameObject, bool active)
    {
        gameObject.transform.SetActiveChildren(active);
    }

    public static void SetLayerRecursively(this GameObject gameObject, int layer)
    {
        gameObject.layer = layer;
        foreach (Transform child in gameObject.transform)
        {
            child.gameObject.SetLayerRecursively(layer);
        }
    }

    public static void SetLayerRecursively(this GameObject gameObject, string layerName)
    {
        gameObject.SetLayerRecursively(LayerMask.NameToLayer(layerName));
    }

    public static void SetStaticRecursively(this GameObject gameObject, bool isStatic)
    {
        gameObject.isStatic = isStatic;
        foreach (Transform child in gameObject.transform)
        {
            child.gameObject.SetStaticRecursively(isStatic);
        }
    }

    /// <summary>
    /// Fades every UI graphic and renderer of the object and its children to alpha over duration
    /// seconds (see GameObjectFader).
    /// </summary>
    public static void DOFade(this GameObject gameObject, float alpha, float duration)
    {
        GameObjectFader.Fade(gameObject, alpha, duration);
    }

    public static bool Is<T>(this Component component)
    {
        return component is T;
    }

    /// <summary>
    /// value unless it is null or destroyed, else fallback (?? that follows the engine's null).
    /// </summary>
    public static T QQ<T>(this T value, T fallback) where T : Object
    {
        return value != null ? value : fallback;
    }
}
