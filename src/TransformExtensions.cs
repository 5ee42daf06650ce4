using UnityEngine;

public static class TransformExtensions
{
    /// <summary>
    /// Depth-first search of the whole hierarchy below transform; null when no child has the name.
    /// </summary>
    public static Transform FindChildRecursively(this Transform transform, string name)
    {
        foreach (Transform child in transform)
        {
            if (child.name == name)
            {
                return child;
            }
            Transform found = child.FindChildRecursively(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// immediate destroys the children at once, so new children added right after are the only
    /// ones left; otherwise they go at the end of the frame.
    /// </summary>
    public static void DestroyAllChildren(this Transform transform, bool immediate = false)
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (immediate)
            {
                Object.DestroyImmediate(child);
            }
            else
            {
                Object.Destroy(child);
            }
        }
    }

    public static void SetActiveChildren(this Transform transform, bool active)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Mirrors the object horizontally by negating its local x scale.
    /// </summary>
    public static void InvertScaleX(this Transform transform)
    {
        Vector3 scale = transform.localScale;
        scale.x = -scale.x;
        transform.localScale = scale;
    }

    public static void SetX(this Transform transform, float x)
    {
        Vector3 position = transform.position;
        position.x = x;
        transform.position = position;
    }

    public static void SetY(this Transform transform, float y)
    {
        Vector3 position = transform.position;
        position.y = y;
        transform.position = position;
    }

    public static void SetZ(this Transform transform, float z)
    {
        Vector3 position = transform.position;
        position.z = z;
        transform.position = position;
    }

    public static void ResetPosition(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
    }

    public static void ResetRotation(this Transform transform)
    {
        transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Isometric world coordinates (x and y on the ground, z the height) of the object. The engine
    /// position is x = iso.x - iso.y, y = (iso.x + iso.y) / 2 + iso.z, z = iso.x + iso.y, so
    /// screen depth follows the distance into the ground.
    /// </summary>
    public static Vector3 GetIsometricPosition(this Transform transform)
    {
        Vector3 position = transform.position;
        return new Vector3((position.z + position.x) / 2f, (position.z - position.x) / 2f, position.y - position.z / 2f);
    }

    public static void SetIsometricPosition(this Transform transform, Vector3 isometric)
    {
        float depth = isometric.x + isometric.y;
        transform.position = new Vector3(isometric.x - isometric.y, depth / 2f + isometric.z, depth);
    }
}
