using Balance;
using UnityEngine;

/// <summary>
/// A piece of equipment shown on a character. By default the object is attached to the bone the
/// equipment names.
/// </summary>
public class EquipmentObject : MonoBehaviour
{
    protected Character character;

    public Equipment CurrentEquipment { get; private set; }

    public void Init(Character character, Equipment equipment)
    {
        this.character = character;
        CurrentEquipment = equipment;
        OnInit();
    }

    protected virtual void OnInit()
    {
        AttachToBone(gameObject, CurrentEquipment.GetTargetName());
    }

    protected void AttachToBone(GameObject obj, string boneName)
    {
        var bone = character.transform.FindChildRecursively(boneName) ?? character.Model.transform;
        obj.transform.SetParent(bone, false);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
    }
}
