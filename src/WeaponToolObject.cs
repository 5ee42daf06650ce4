using UnityEngine;

/// <summary>
/// A tool held in hand: its model is instantiated under the tool on the bone, and goes with it.
/// </summary>
public class WeaponToolObject : EquipmentObject
{
    [SerializeField]
    private GameObject model;

    private GameObject modelInstance;

    protected override void OnInit()
    {
        base.OnInit();
        modelInstance = Instantiate(model);
        modelInstance.transform.SetParent(transform, false);
    }
}
