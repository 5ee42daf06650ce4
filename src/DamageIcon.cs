using UnityEngine;

/// <summary>
/// Warning icon shown over a character that is losing health; it removes itself after lifeTime
/// seconds, after which a new one may appear.
/// </summary>
public class DamageIcon : MonoBehaviour
{
    private const string PrefabName = "DamageIcon";

    [SerializeField]
    private float lifeTime = 2f;

    [SerializeField]
    private Vector3 offset = new Vector3(0f, 2f, 0f);

    /// <summary>
    /// A new icon from the Resources prefab "DamageIcon", attached above owner.
    /// </summary>
    public static DamageIcon New(GameObject owner)
    {
        GameObject iconObject = Instantiate(Resources.Load<GameObject>(PrefabName));
        DamageIcon icon = iconObject.GetComponent<DamageIcon>();
        iconObject.transform.SetParent(owner.transform, false);
        iconObject.transform.localPosition = icon.offset;
        Destroy(iconObject, icon.lifeTime);
        return icon;
    }
}
