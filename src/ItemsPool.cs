/*
 * Keeps an inventory as a list of item instances whose Index field must match each instance's list
 * position; removal, swapping and merging all keep these in step. Stackable items fill stacks up
 * to a size from game settings, while each equipment entry holds a single piece. Reading
 * ReadableItems merges partial stacks and re-sorts the list, so indexes may shift on any read.
 * Every change ends with RefreshItemsPool notifying listeners. Items locked by a character stay in
 * the list, at zero amount if emptied, and ItemTasks records which item each character is using.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UniLinq;
using Balance;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class ItemsPool
{
    /// <summary>
    /// This list is replaced by a new sorted list on every merge, so read-only wrappers handed out
    /// earlier keep showing the old list.
    /// </summary>
    [SerializeField] List<ItemInstance> items;

    public event Action<CharacterEntity, float> OnItemTaskProgress;
    public event Action<ReadOnlyCollection<ItemInstance>> OnItemsPoolChanged;
    public Dictionary<CharacterEntity, ItemInstance> ItemTasks { get; private set; }

    bool isPlayerPool;
    public ReadOnlyCollection<ItemInstance> ReadableItems
    {
        get
        {
            MergeStacks();
            return items.AsReadOnly();
        }
    }

    public IEnumerable<ItemInstance> InventoryItems { get { return ReadableItems.Where(i => !i.HasSlot); } }

    public IEnumerable<ItemInstance> EquipItems { get { return ReadableItems.Where(i => i.HasSlot); } }

    public ItemInstance GetItemInSlot(ItemSlot slot)
    {
        return ReadableItems.FirstOrDefault(i => i.Slot == slot);
    }

    public ItemInstance Add(ItemInstance itemInstance)
    {
        return AddItems(itemInstance, true);
    }

    public int ItemsCount
    {
        get { return items.Count; }
    }

    public int Capacity { get; private set; }

    int FreeCapacity
    {
        // Each squad hero holding a current tool weapon uses one slot on top of the stored
        // entries.
        get { return Capacity - items.Count - R.game.world.squad.Heroes.Count(hero => hero.Ammo.CurrentToolWeapon != null); }
    }

    int StackCount { get { return B.gameSettings.Inventory.StackCount; } }

    public ItemsPool(int capacity = int.MaxValue, bool playerPool = false)
    {
        Capacity = capacity;
        isPlayerPool = playerPool;
        items = new List<ItemInstance>();
        ItemTasks = new Dictionary<CharacterEntity, ItemInstance>();
    }

    public bool HasFreeSlots(ItemInstance item = null)
    {
        return FreeCapacity - SlotsNeeded(item) >= 0;
    }

    public bool HasFreeSlots(IEnumerable<ItemInstance> items)
    {
        return FreeCapacity - SlotsNeeded(items) >= 0;
    }

    public int SlotsNeeded(IEnumerable<ItemInstance> items)
    {
        int slots = 0;

        foreach (var item in items)
            slots += SlotsNeeded(item);

        return slots;
    }

    public int SlotsNeeded(ItemInstance item)
    {
        if (item == null)
            return 0;

        // Equipment needs one slot per piece.
        if (item.item is Equipment)
            return item.Amount;

        // Room left in the first partial stack is used first. With stack size 10, a stack of 7 and
        // 15 incoming give 15 - 3 = 12, then 1 full plus 1 partial = 2 slots. A non-positive
        // remainder gives 0.
        int amount = item.Amount;
        var stack = items.Find(i => i.item == item.item && i.Amount < StackCount);

        if (stack != null)
        {
            int free = StackCount - stack.Amount;

            amount -= free;
        }

        return amount / StackCount + (amount % StackCount > 0 ? 1 : 0);
    }

    public ItemInstance AddItems(ItemInstance itemInstance, bool newItem = false)
    {
        ItemInstance instance = null;
        int addedAmount = itemInstance.Amount;
        // The copy only reports the added amount to progress tracking and logging; for equipment
        // it also becomes the new entry.
        ItemInstance item = new ItemInstance(itemInstance.item, 0);
        item.Durability = itemInstance.Durability;

        if (newItem)
            item.isNew = true;

        if (itemInstance.item is Equipment)
        {
            item.Index = items.Count;
            items.Add(item);
            // An equipment entry holds one piece, whatever amount the incoming instance carried.
            item.Amount += 1;

            LogModule<LogModuleConfigs.Global>.i("Inventory: item added : {1}x{0}", item.item.name, item.Amount);

            // Known equipment is recorded only for the squad's own pool, or for a player pool in
            // multiplayer.
            if (this == R.game.world.squad.Items || (isPlayerPool && R.game.IsMultiPlayer))
            {
                R.game.world.squad.KnownEquipment.Add(itemInstance.item as Equipment);
            }

            instance = item;
        }
        else
        {
            // AddStackableItems lowers the caller's itemInstance.Amount as it fills stacks, so
            // addedAmount is captured beforehand.
            instance = AddStackableItems(itemInstance, newItem);
            item.Amount += addedAmount;

            LogModule<LogModuleConfigs.Global>.i("Inventory: stackable item added : {1}x{0}", item.item.name, item.Amount);
        }

        R.game.progress.OnItemChanged(item, addedAmount, ItemChangedType.Add);
        RefreshItemsPool();

        return instance;
    }

    ItemInstance AddStackableItems(ItemInstance itemInstance, bool isNewItem = false)
    {
        ItemInstance instance = null;
        // Only the first unlocked partial stack of the same item is topped up; any remainder
        // becomes new stacks.
        var itemToCombine = items.Find((i) => !i.IsLocked && i.item == itemInstance.item && i.Amount < StackCount);

        if (itemToCombine != null)
        {
            if (isNewItem)
                itemToCombine.isNew = true;

            int freeSpace = StackCount - itemToCombine.Amount;

            if (freeSpace >= itemInstance.Amount)
            {
                itemToCombine.Amount += itemInstance.Amount;
                itemInstance.Amount = 0;
            }
            else
            {
                itemToCombine.Amount += freeSpace;
                itemInstance.Amount -= freeSpace;
            }

            instance = itemToCombine;
        }

        int stackLeft = itemInstance.Amount;
        int stackCount = stackLeft / StackCount + (stackLeft % StackCount > 0 ? 1 : 0);

        for (int i = 0; i < stackCount; i++)
        {
            // Stacks are full until the last: stack size 10 and 23 left give stacks of 10, 10 and
            // 3. The modulo leaves a remainder of up to 10 unchanged.
            ItemInstance item = new ItemInstance(itemInstance.item, stackLeft <= StackCount ? stackLeft % (StackCount + 1) : StackCount);

            if (isNewItem)
                item.isNew = true;

            item.Index = items.Count;
            items.Add(item);

            LogModule<LogModuleConfigs.Global>.i("Inventory: item stack created : {1}x{0}", item.item.name, item.Amount);

            stackLeft -= StackCount;
            // The last stack created is returned, or the topped-up stack if no new stack was
            // needed.
            instance = item;
        }

        return instance;
    }

    public ItemInstance this[ItemInstance item, bool available = false]
    {
        get { return this[item.item, available, item.Amount]; }
    }

    public ItemInstance this[Item item, bool available = false, int amount = 1]
    {
        get
        {
            if (item is ToolWeapon)
            {
                // Tool weapons: entries with durability above zero unless available is true,
                // chosen by FindMin over durability.
                var instances = items.FindAll((ItemInstance instance) => instance.item == item && (available || instance.Durability > 0));
                var item2 = instances.FindMin(instance => instance.Durability);

                return item2;
            }

            // Other items: with available set, only entries holding at least amount are
            // considered, chosen by FindMin over amount.
            var item1 = items.Where(i => i.item == item && (!available || i.Amount >= amount)).FindMin(i => i.Amount);
            return item1;
        }
    }

    public ItemInstance this[int index]
    {
        get { return items[index]; }
    }

    public ItemInstance this[IItemLock locker]
    {
        // Expects exactly one entry locked by the locker.
        get { return items.Single(item => item.IsLockedBy(locker)); }
    }

    public void UpdateItemTask(CharacterEntity entity, float value)
    {
        // Progress is only forwarded for characters registered by StartUseItems.
        if (ItemTasks.ContainsKey(entity))
        {
            if (OnItemTaskProgress != null)
                OnItemTaskProgress(entity, value);
        }
    }

    public void RefreshItemsPool()
    {
        if (OnItemsPoolChanged != null)
            OnItemsPoolChanged(ReadableItems);
    }

    public void UseItems(ItemInstance item, CharacterEntity character)
    {
        TaskData taskData = new TaskData(item.item.name, character.name, character.GridPosition, true);

        R.game.regime.StartTask(character.Instance, taskData);
    }

    public bool StartUseItems(ItemInstance item, CharacterEntity character)
    {
        if (!character.CanUseItem(item.item))
        {
            GlobalTextTooltip.ShowLocal(character.RestrictedItems[item.item].Message, character.Instance.IsLocalPlayer);
            return false;
        }

        // Only consumables with at least one unit in some entry, and with a use task, can be
        // started.
        if (item.item is ConsumableItem && HasAvailableItems(item.item))
        {
            CharacterEntity lockOwner = character;

            if (item.item.UseTask == null)
                return false;

            if (lockOwner.StartItemTask(item))
            {
                // Dictionary.Add throws if this character already has a registered item task. One
                // unit leaves the pool as the task starts.
                ItemTasks.Add(lockOwner, item);
                RemoveItem(item, 1);

                return true;
            }
        }

        return false;
    }

    public ItemInstance GetRandomItem(IEnumerable<Item> except = null)
    {
        // Empty entries, tool weapons shown in the tools window and items listed in except are
        // never picked.
        var instances = items.Where(i => i.Amount > 0 && !(i.item is ToolWeapon && (i.item as ToolWeapon).showInToolsWindow) &&
                (except == null || except.All(e => e != i.item)));

        var item = instances.RandomChoice(R.game.regime.GetLogicRandom());

        return item;
    }

    public bool TakeItem(ItemInstance item, CharacterEntity character)
    {
        if (!HasAvailableItems(item))
        {
            string itemName = LC.T(item.item.name + "_caption");

            GamePanelLog.PrintLocal(character.Instance.IsLocalPlayer,
                LC.T("not_enough_items_in_inventory", itemName, item.Amount));
            return false;
        }

        // Equipment leaves the list at once; stackables are locked by the character through a lock
        // action and stay listed.
        if (item.item is Equipment)
        {
            RemoveAtIndex(item.Index);
        }
        else
        {
            CharacterEntity lockOwner = character;

            lockOwner.HandleAction(new LockItemAction {items = new[] { item }});
        }

        RefreshItemsPool();

        return true;
    }

    public bool ReturnItems(ItemInstance item, CharacterEntity character)
    {
        if (item == null)
            return false;

        // Returning the character's current tool weapon frees the slot FreeCapacity charged for
        // it. It therefore passes even at zero free capacity, since 0 <= -1 is false.
        int ammoSlot = character.Ammo.CurrentToolWeapon == item.item ? -1 : 0;

        if (FreeCapacity <= ammoSlot)
        {
            GamePanelLog.PrintLocal(character.Instance.IsLocalPlayer, LC.T("not_enough_space_in_inventory"));
            return false;
        }

        if (item.item is Equipment)
        {
            item.Index = items.Count;
            items.Add(item);
            LogModule<LogModuleConfigs.Global>.i("Inventory: item returned : {1}x{0}", item.item.name, item.Amount);
        }
        else
        {
            // Stackables are returned by releasing the character's first lock context on the item
            // rather than by being re-added.
            var ownerLocks = character.GetLockContexts(item);

            if (ownerLocks.Any())
            {
                character.HandleAction(new UnlockLockerAction {locker = ownerLocks.First()});
            }
        }

        RefreshItemsPool();

        return true;
    }

    public ItemInstance FindItem(string itemName)
    {
        return items.FindAll(i => i.item.name == itemName).FirstOrDefault();
    }

    public ItemInstance FindItemByIndex(int index)
    {
        // Merging first makes the index match the order ReadableItems exposes.
        MergeStacks();

        if (items.Count <= index)
        {
            return null;
        }

        return items[index];
    }

    public bool ReturnItems(Item item, CharacterEntity character, int amount = 1)
    {
        return ReturnItems(new ItemInstance(item, amount), character);
    }

    public void RemoveAll(List<ItemInstance> copyToList = null)
    {
        // Copied entries keep their old Index values.
        if (copyToList != null)
            copyToList.AddRange(items);
        items.Clear();
        RefreshItemsPool();
    }

    public void RemoveItemAtAll(ItemInstance itemInstance)
    {
        if (itemInstance.item != items[itemInstance.Index].item)
        {
        }

        // A locked entry is emptied but stays listed; other entries are removed and later indexes
        // shift down.
        if (itemInstance.IsLocked)
        {
            itemInstance.Amount = 0;
        }
        else
        {
            RemoveAtIndex(itemInstance.Index);
        }

        RefreshItemsPool();
    }

    public void RemoveItem(ItemInstance instance)
    {
        RemoveItems(Enumerable.Repeat(instance, 1));
    }

    public void RemoveItems(IEnumerable<ItemInstance> instances)
    {
        foreach (var instance in instances)
        {
            var item = instance;
            int amount = item.Amount;

            do
            {
                bool Predicate(ItemInstance i) => i.item == item.item && i.Amount > 0;

                // An instance with a negative Index is not an entry of this pool. Each round then
                // takes the first entry of the same item that still has stock, until the amount is
                // covered or none remains.
                var lItem = item.Index < 0 ? items.Find(Predicate) : item;

                if (lItem == null)
                    break;

                amount = RemoveItem(lItem, amount);
            } while (amount > 0);
        }
    }

    /// <summary>
    /// Removes certain amount of item
    /// </summary>
    /// <returns>returns amount of lost items (can be 0)</returns>
    public int RemoveItem(ItemInstance item, int amount)
    {
        // The amount clamps at zero and the shortfall is returned: with 5 held, removing 8 leaves
        // 0 and returns 3.
        int newAmount = item.Amount - amount;
        item.Amount = newAmount >= 0 ? newAmount : 0;

        if (item.Amount == 0)
        {
            if (!item.IsLocked)
            {
                RemoveAtIndex(item.Index);
            }
        }

        RefreshItemsPool();

        return newAmount < 0 ? -newAmount : 0;
    }

    public bool HasAvailableItems(ItemInstance item)
    {
        return HasAvailableItems(item.item, item.Amount);
    }

    public bool HasAvailableItems(Item item, int amount = 1, bool considerBroken = true)
    {
        var instances = items.FindAll(i => i.item == item && (considerBroken || i.Durability > 0));

        // One entry must hold the whole amount; stacks are not summed, so two stacks of 6 fail a
        // request for 10. considerBroken = true also counts zero-durability entries.
        return instances.Any(i => i.Amount >= amount);
    }

    public void Swap(ItemInstance lvalue, ItemInstance rvalue)
    {
        // Both instances must currently sit at their Index positions; their list slots and Index
        // fields are exchanged together.
        int l = lvalue.Index;
        int r = rvalue.Index;

        LogModule<LogModuleConfigs.Global>.i("Inventory: Swap {1}x{0} with {3}x{2}",
            items[r].item.name, items[r].Amount, items[l].item.name, items[l].Amount);

        ItemInstance item = items[r];
        items[r] = items[l];
        items[l] = item;

        lvalue.Index = r;
        rvalue.Index = l;
    }

    void RemoveAtIndex(int index)
    {
        // Later entries are renumbered before the removal so each Index equals its position
        // afterwards. An index past the end removes nothing.
        for (int i = index + 1; i < items.Count; i++)
        {
            items[i].Index--;
        }

        if (index < items.Count)
        {
            LogModule<LogModuleConfigs.Global>.i(
                    "Inventory: item removed : {1}x{0}", items[index].item.name, items[index].Amount);
            items.RemoveAt(index);
        }
    }

    void MergeStacks()
    {
        // Walks backward, pouring each unlocked partial non-equipment stack into the first other
        // unlocked partial stack of the same item. With stack size 10, stacks of 4 and 8 become 10
        // and 2. An emptied source is removed.
        for (int li = items.Count - 1; li >= 0; li--)
        {
            var item = items[li];
            if (item.item is Equipment || item.IsLocked || item.Amount == StackCount)
                continue;

            var stack = items.Find((it) => !it.IsLocked && it != item && it.item == item.item && it.Amount < StackCount);

            if (stack != null)
            {
                int cnt = Math.Min(StackCount - stack.Amount, item.Amount);

                stack.Amount += cnt;
                item.Amount -= cnt;

                if (item.Amount == 0)
                    RemoveAtIndex(item.Index);
            }
        }

        string[] tags = B.gameSettings.tagSettings.GetTags(new ItemKindTag());

        // Sorts by the position of the item kind in the configured kind tags, then by name, amount
        // and durability, then renumbers every Index to the new order.
        items =
                items.OrderBy((i) => tags.FindIndex(t => t == i.item.kind.name))
                    .ThenBy(i => i.item.name)
                    .ThenBy(i => i.Amount)
                    .ThenBy(i => i.Durability)
                    .ToList();

        for (int i = 0; i < items.Count; i++)
            items[i].Index = i;
    }
}
