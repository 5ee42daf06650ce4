/*
 * Equips and unequips a character's outerwear, accessory or tool weapon as character modify
 * actions. AttachEquipmentAction either adds a new instance of the equipment to the character's
 * item pool or looks up one already held, then routes it by kind to the matching attach call on
 * the character's ammo. DetachEquipmentAction empties the slot for its equipment's kind, then
 * removes the pool's last item if that item is flagged or removal is requested. Both Handle
 * methods are iterators that yield nothing, so their bodies run only when the returned sequence is
 * enumerated.
 */
using Balance;
using System.Collections.Generic;
using UnityEngine;

public class AttachEquipmentAction : ICharacterModifyAction
{
    [SerializeField]
    private Equipment equipment;

    [SerializeField]
    private bool addToInventory;

    [SerializeField]
    private bool anyDurability;

    public AttachEquipmentAction() { }
    public AttachEquipmentAction(Equipment equipment, bool anyDurability)
    {
        this.equipment = equipment;
        this.anyDurability = anyDurability;
    }

    public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
    {
        var pool = context.Items;
        ItemInstance newItem;
        if (addToInventory)
        {
            newItem = new ItemInstance(equipment);
            pool.AddItems(newItem, false);
            // Attaches the pool's last entry rather than newItem, so this relies on AddItems
            // having placed the added item at the end.
            AttachEquipment(pool[pool.ItemsCount - 1], context);
        }
        else
        {
            // Looks up one held instance of the equipment; anyDurability relaxes the match. A null
            // result is logged and nothing is attached.
            newItem = pool[equipment, anyDurability, 1];
            if (newItem == null)
            {
                LogModule<LogModuleConfigs.Global>.e("There is no {0} in inventory!", equipment.name);
            }
            else
            {
                AttachEquipment(newItem, context);
            }
        }
        yield break;
    }

    private void AttachEquipment(ItemInstance item, CharacterEntity context)
    {
        // The first matching kind wins and returns. Each branch attaches only when that slot
        // doesn't already hold the same equipment, so attaching what is already worn changes
        // nothing.
        if ((item.item is Outerwear) && ((context.Ammo.CurrentOuterwear as Equipment) != item.item))
        {
            context.Ammo.AttachOuterwear(item, context.Items);
            return;
        }
        if ((item.item is Accessory) && ((context.Ammo.CurrentAccessory as Equipment) != item.item))
        {
            context.Ammo.AttachAccessory(item);
            return;
        }
        if (item.item is ToolWeapon && ((context.Ammo.CurrentToolWeapon as Equipment) != item.item))
        {
            context.Ammo.AttachToolWeapon(item);
            return;
        }
    }
}

public class DetachEquipmentAction : ICharacterModifyAction
{
    [SerializeField]
    private Equipment equipment;

    [SerializeField]
    private bool removeItem;

    public DetachEquipmentAction() { }

    public Equipment Equipment
    {
        get { return equipment; }
        set { equipment = value; }
    }

    public bool RemoveItem
    {
        get { return removeItem; }
        set { removeItem = value; }
    }

    public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
    {
        if (equipment is Outerwear)
        {
            context.Ammo.DetachOuterwear();
        }
        else if (equipment is Accessory)
        {
            context.Ammo.DetachAccessory();
        }
        else if (equipment is ToolWeapon)
        {
            context.Ammo.DetachToolWeapon();
        }
        var items = context.Items;
        // The item checked for removal is the pool's last entry, whatever kind of equipment was
        // detached.
        var item = items[items.ItemsCount - 1];

        if (item.ShouldRemove || removeItem)
        {
            items.RemoveItemAtAll(item);
        }
        yield break;
    }
}
