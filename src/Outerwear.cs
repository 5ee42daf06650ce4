/*
 * Equipment whose visual object is an existing child of the character, found by OuterwearName.
 * Creating it reuses that child's EquipmentObject or adds an OuterwearObject, initialises it with
 * this item, and for heroes also calls ChangeJacket.
 */
using UnityEngine;
using Balance;

public class Outerwear : Equipment
{
    public string OuterwearName { get; private set; }
    public float CoolingRateMultiplier { get; private set; }
    public bool SwitchOffWholeModel { get; private set; }

    public override EquipmentObject CreateEquipmentObj(Character character)
    {
        GameObject obj = character.transform.FindChildRecursively(this.OuterwearName).gameObject;
        EquipmentObject outerwear = obj.GetComponent<EquipmentObject>();
        if (outerwear == null)
            outerwear = obj.AddComponent<OuterwearObject>();
        outerwear.Init(character, this);

        if (character is Hero)
            ((Hero)character).ChangeJacket(this);

        return outerwear;
    }

    public override string GetTargetName()
    {
        return OuterwearName;
    }
}
