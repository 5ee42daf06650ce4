/*
 * Implements pouches, props that hold dropped items in their own pool and remove themselves once
 * emptied. Ctor wires a component to its pool. Only components owned by a prop entity join the
 * static pouches list and watch their pool. A put request names the item and goes through the game
 * regime. StartPutInPouch then finds the item in the source pool and moves it to a pouch: a new
 * one with the item's own model, a nearby pouch in the same room with room for it, or a new
 * default pouch. Whenever a watched pool changes, a coroutine waits until no game panel window is
 * open and destroys the pouch if it is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Balance;
using UnityEngine;
using System.Collections.ObjectModel;
using Object = System.Object;

public class ItemsPoolComponent : MonoBehaviour
{
	[SerializeField]
	int capacity;

	public int Capacity
	{
		get { return capacity; }
	}

	[SerializeField]
	Sprite icon;

	public Sprite Icon
	{
		get { return icon; }
	}

	public ItemsPool Pool { get; private set; }

	public string Caption { get; private set; }

	ITaskHolder holder;

	PropsEntity entity;

    int itemsCount;

    Coroutine coroutine;

    [SerializeField]
    float distanceAsSamePouch;

    /// <summary>
    /// Every live pouch belonging to a prop. SearchForSuitablePool reads this list, and OnDestroy
    /// removes entries from it.
    /// </summary>
    static List<ItemsPoolComponent> pouches = new List<ItemsPoolComponent>();

    public void Ctor(ItemsPool pool, string caption, ITaskHolder holder, Sprite icon = null)
	{
		Pool = pool;
		Caption = caption;
		this.holder = holder;
		this.icon = icon ?? this.icon;
	    var holderEntity = holder as PropsEntity;
		if (holderEntity != null)
		{
			entity = holderEntity;
			Pool.OnItemsPoolChanged += ItemsPoolChanged;
            pouches.Add(this);
		}
	}

    public static void PutInPouch(ItemsPoolComponent source, ItemInstance item, bool needPutInInventory = false)
    {
        var character = source.GetComponent<Hero>();
        var itemData = new ItemData
        {
            itemName = item.item.name,
            needPutInInventory = needPutInInventory
        };
        R.game.regime.PutInPouch(character, itemData);
    }

    public static void PutInPouchAllItems(Character character)
    {
		PutInPouchAllItems(character.Entity, character);
    }

	public static void PutInPouchAllItems(CharacterEntity entity, Character nearCharacter)
	{
		var pool = entity.Items;
        var items = new List<ItemInstance>();
	    // Empties the character's whole inventory into the list. The first item creates a single
	    // default pouch beside the character's holder, and the remaining items are added to that
	    // pouch.
	    pool.RemoveAll(items);
	    if (items.Count > 0)
	    {
	        var firstItem = items[0];
			items.Remove(firstItem);
			var newPouch = CreateNewPouch(nearCharacter.GetComponent<ItemsPoolComponent>().holder, firstItem, B.gameSettings.Inventory.Pouch);
	        foreach (var item in items)
	        {
	            newPouch.Pool.AddItems(item);
	        }
	    }
	}

	public static void StartPutInPouch(ItemsPoolComponent source, ItemData itemData)
    {
        var holder = source.holder;
        var pool = source.Pool;
		// Detaching outerwear happens only on copies where the hero's photon view is not owned
		// locally.
		if (itemData.needPutInInventory && !source.GetComponent<Hero>().NetCtrl.photonView.isMine)
		{
			source.GetComponent<Hero>().Ammo.StartDetachOuterwear();
		}
		var item = pool.FindItem(itemData.itemName);
	    if (item == null)
	    {
	        Logger.e("[StartPutInPouch] Can't find item {0}", itemData.itemName);
            return;
	    }

		if (item.item.ModelPrefab != null)
		{
			CreateNewPouch(holder, item, item.item.ModelPrefab);
		}
		else
		{
			var pouch = SearchForSuitablePool(holder, item);
			if (pouch == null)
			{
				CreateNewPouch(holder, item, B.gameSettings.Inventory.Pouch);
			}
			else
			{
				pouch.Pool.AddItems(item);
			}
		}
        // The item leaves the source pool only after it has been placed, whichever branch placed
        // it.
        pool.RemoveItemAtAll(item);
    }

    static ItemsPoolComponent SearchForSuitablePool(ITaskHolder holder, ItemInstance item)
    {
        // Compares squared distances, using each pouch's own radius. For example, a radius of 2
        // accepts a pouch whose squared offset is at most 4. The pouch must also be in the
        // holder's room.
        var suitablePouches = pouches.FindAll(pouch => (pouch.transform.position - holder.InstancePos).sqrMagnitude <= pouch.distanceAsSamePouch * pouch.distanceAsSamePouch && pouch.entity.room == holder.room);
		return suitablePouches.Find(pouch => pouch.Pool.HasFreeSlots(item));
    }

	static ItemsPoolComponent CreateNewPouch(ITaskHolder holder, ItemInstance item, CommonProps props)
	{
		// A prefab that has no pool component cannot hold the item. Instead, each task of the new
		// entity grants the item on completion and may start only if the inventory has room, and
		// the method returns null.
		var pouchEntity = PropsEntity.CreateAndAttach(props, holder);
		var pouchProps = pouchEntity.Instance;
		var itemsPool = pouchProps.GetComponent<ItemsPoolComponent>();
		if (itemsPool != null)
		{
			itemsPool.Pool.AddItems(item);
			return itemsPool;
		}

		foreach (var task in pouchEntity.Tasks)
		{
			var items = new[] {item};
			task.CustomPostAction = task.CustomPostAction ?? new ComplexAction();
			task.CustomPostAction.AddAction(new AddSpecificItemsAction(items));
			task.CustomStartTriggerCondition = new IsAvailablePlaceInInventory(items);
		}

		return null;
	}

	void ItemsPoolChanged(ReadOnlyCollection<ItemInstance> items)
	{
        itemsCount = items.Count;
        // At most one wait runs at a time. Later changes only update the item count that the
        // running wait checks.
        coroutine = coroutine ?? StartCoroutine(WaitForExchangeClose());
	}

	void OnDestroy()
	{
		Pool.OnItemsPoolChanged -= ItemsPoolChanged;
        pouches.Remove(this);
	}

    IEnumerator WaitForExchangeClose()
    {
        yield return new WaitUntil(() => SceneObj<GamePanel>.SceneInstance.CurrentWindow == null);
        // The field is cleared before the count check, so a later change can start a new wait even
        // if this pouch is kept.
        coroutine = null;

        if (itemsCount > 0)
        {
            yield break;
        }

        RemoveExchangePool();
    }

    public void RemoveExchangePool()
    {
        entity.DestroyProps();
    }

	public ItemsPool GetItemsPool()
	{
		return Pool;
	}
}
