using UnityEngine;

/// <summary>
/// Material place of the repair window; its red background marks a material short in stock.
/// </summary>
public class ItemImagePlaceRepairWindow : ItemImagePlace
{
    [SerializeField]
    private GameObject redBack;

    public void RedBack(bool show)
    {
        this.redBack.SetActive(show);
    }
}
