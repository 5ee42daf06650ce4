using Balance;

/// <summary>
///     Ключ для блокировки предмета.
/// </summary>
public class ItemLock : IItemLock
{
	private readonly int lockedAmount;

	/// <summary>
	///     Конструктор. Содание блокировки для конкретного предмета.
	/// </summary>
	public ItemLock(ItemInstance item)
	{
		Instance = item;
		lockedAmount = item.Amount;
	}

	/// <summary>
	///     Заблокированный предмет.
	/// </summary>
	public ItemInstance Instance
	{
		get;
		private set;
	}

	/// <summary>
	///     Предмет.
	/// </summary>
	public Item item
	{
		get
		{
			return Instance.item;
		}
	}

	/// <summary>
	///     Количество предмета.
	/// </summary>
	public int amount
	{
		get
		{
			return lockedAmount;
		}
	}

	/// <summary>
	///     Был ли предмет зарелижен.
	/// </summary>
	public bool Released
	{
		get;
		private set;
	}

	/// <summary>
	///     Релиз предмета.
	/// </summary>
	public void Release()
	{
		// Only marks the lock; removal from the item's list is done by ItemInstance.Unlock.
		Released = true;
	}
}
