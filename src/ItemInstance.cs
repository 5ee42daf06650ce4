using System;
using System.Collections.Generic;
using Balance;
using FullInspector;
using UnityEngine;

/// <summary>
///     Описывает предмет в инвентаре.
/// </summary>
public class ItemInstance
{
	/// <summary>
	///     Количество предмета.
	/// </summary>
	[SerializeField]
	private int amount;
	/// <summary>
	///     Прочность предмета.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private double durability;
	/// <summary>
	///     Новый предмет.
	/// </summary>

	[NonSerialized]
	public bool isNew;
	/// <summary>
	///     Предмет.
	/// </summary>
	[FullInspector.InspectorOrder(0)]
	public Item item;
	/// <summary>
	///     Механизм блокировки предмета.
	/// </summary>
	[SerializeField]
	private List<IItemLock> lockers = new List<IItemLock>();
	/// <summary>
	///     Позиция в инвентаре.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private int index = -1;

	public ItemInstance()
	{
	}

	/// <summary>
	///     Конструктор.
	/// </summary>
	public ItemInstance(Item item, int amount = 1)
	{
		this.item = item;
		this.amount = amount;
		if (item != null)
		{
			// A null item leaves durability at zero.
			durability = item.durability;
		}
	}

	/// <summary>
	/// Copy constructor takes item, amount and durability only; locks, index and isNew start fresh.
	/// </summary>
	public ItemInstance(ItemInstance o)
	{
		item = o.item;
		amount = o.amount;
		durability = o.durability;
	}

	/// <summary>
	///     Прочность предмета.
	/// </summary>
	/// <value>The durability.</value>
	public double Durability
	{
		get
		{
			return durability;
		}
		set
		{
			// Clamped to the range 0 to item.maxDurability; setting this with a null item throws.
			durability = MathfExt.Clamp(value, 0.0, item.maxDurability);
		}
	}

	/// <summary>
	///     Требуется ли восстановление прочности у предмета.
	/// </summary>
	public bool NeedRepair
	{
		get
		{
			return durability < item.maxDurability;
		}
	}

	/// <summary>
	///     Позиция в инвентаре.
	/// </summary>
	[HideInInspector]
	public int Index
	{
		get
		{
			return index;
		}
		set
		{
			index = value;
		}
	}

	/// <summary>
	///     Items carry no equipment slot of their own, so none is bound to one.
	/// </summary>
	public ItemSlot Slot
	{
		get { return null; }
	}

	public bool HasSlot
	{
		get { return Slot != null; }
	}

	public bool IsUseable
	{
		get { return item is ConsumableItem; }
	}

	/// <summary>
	///     Количество предмета.
	/// </summary>
	public int Amount
	{
		get
		{
			return amount;
		}
		set
		{
			amount = value;
		}
	}

	/// <summary>
	///     Нужно ли удалить предмет. Закончился и не ремонтируется.
	/// </summary>
	public bool ShouldRemove
	{
		get
		{
			ToolWeapon toolWeapon = item as ToolWeapon;
			if (toolWeapon == null || toolWeapon.isChargeable)
			{
				return false;
			}
			// Checks this instance's durability.
			return durability <= 0.0 && toolWeapon.RepairTask == null;
		}
	}

	/// <summary>
	///     Показывать ли в инвентаре.
	/// </summary>
	public bool ShowInToolsWin
	{
		get
		{
			return item is ToolWeapon && (item as ToolWeapon).showInToolsWindow;
		}
	}

	/// <summary>
	///     Является ли предмет заризадимый.
	/// </summary>
	public bool IsChargeable
	{
		get
		{
			return item is ToolWeapon && (item as ToolWeapon).isChargeable;
		}
	}

	public bool IsLocked
	{
		get
		{
			return lockers.Count > 0;
		}
	}

	public bool IsLockedBy(IItemLock locker)
	{
		return lockers.Contains(locker);
	}

	/// <summary>
	///     Заблокировать предмет.
	/// </summary>
	public bool Lock(IItemLock locker)
	{
		// Locking moves locker.amount out of the free amount. Since the key holds the amount its
		// item had when the key was made, locking with a key for this very instance takes the whole
		// amount, for example 5 down to 0.
		if (amount >= locker.amount)
		{
			amount -= locker.amount;
			lockers.Add(locker);
			R.game.progress.OnItemChanged(this, locker.amount, ItemChangedType.Lock);
			return true;
		}
		return false;
	}

	/// <summary>
	///     Разблокировать предмет.
	/// </summary>
	public bool Unlock(IItemLock locker, bool useLockItems, CharacterEntity entity)
	{
		if (entity == null)
		{
			entity = InputController.CurrentCharacter.Entity;
		}
		// Only a key that is actually held gets restored or consumed; unknown keys return false
		// with no side effects.
		bool flag = lockers.Remove(locker);
		if (flag)
		{
			// Without useLockItems the locked quantity goes back; with it the quantity stays
			// spent, and an empty instance is removed from the inventory.
			if (!useLockItems)
			{
				amount += locker.amount;
				R.game.progress.OnItemChanged(this, locker.amount, ItemChangedType.Unlock);
			}
			else
			{
				if (Amount == 0)
				{
					entity.Items.RemoveItemAtAll(this);
				}
				R.game.progress.OnItemChanged(this, locker.amount, ItemChangedType.Use);
			}
			locker.Release();
		}
		return flag;
	}

	public override string ToString()
	{
		return string.Format("{0}:{1}", item.name, amount);
	}
}
