using UnityEngine;

/// <summary>
/// Slot showing one item image: the outerwear a character wears or the item it is using.
/// </summary>
public class ItemImagePlace : MonoBehaviour
{
    [SerializeField]
    private ItemImage itemImagePrefab;

    private ItemImage image;

    private bool worn;

    private bool placeEnabled = true;

    /// <summary>
    /// Shows item in the place instead of the previous image. worn tells that the item is on the
    /// character (ammo): only a worn item can be dragged away. Nothing is shown, and null is
    /// returned, for an instance without item.
    /// </summary>
    public ItemImage Equip(ItemInstance item, ItemsPoolComponent pool, Ammunition ammo, bool worn = false)
    {
        this.Disarm();
        if (item == null || item.item == null)
        {
            return null;
        }
        this.worn = worn;
        this.image = Instantiate(this.itemImagePrefab);
        this.image.SetParent(this.transform);
        this.image.transform.localPosition = Vector3.zero;
        this.image.transform.localScale = Vector3.one;
        this.image.Init(item, pool, ammo);
        this.image.undragable = !worn || !this.placeEnabled;
        return this.image;
    }

    public void Disarm()
    {
        if (this.image != null)
        {
            Destroy(this.image.gameObject);
        }
        this.image = null;
    }

    /// <summary>
    /// A disabled place keeps its image from being dragged away.
    /// </summary>
    public void SetEnabled(bool enable)
    {
        this.placeEnabled = enable;
        if (this.image != null)
        {
            this.image.undragable = !this.worn || !enable;
        }
    }
}
