/*
 * Manages a character's three equipment slots (outerwear, tool weapon and accessory), each shown
 * as an EquipmentObject built by the item's CreateEquipmentObj. Items move between an ItemsPool
 * and a slot through TakeItem and ReturnItems, and a slot changes only after that pool step
 * succeeds. The outerwear slot is never left empty: it falls back to the world's DefaultOuterwear,
 * which CurrentOuterwear reports as null. AttachOuterwear and DetachOuterwear only pass the
 * request to R.game.regime, while the Start methods make the change. Every completed change, and
 * every failed return, raises OnAmmoChanged.
 */
using Balance;
using UnityEngine;

public class Ammunition
{
	private readonly Character character;
	private EquipmentObject outerwearObj;
	private EquipmentObject toolObj;
	private ItemInstance toolItem;
	private EquipmentObject accessoryObj;
	private ItemInstance accessoryItem;

	public event System.Action OnAmmoChanged;

	private ItemsPool Items
	{
		get
		{
			return character.Entity.Items;
		}
	}

	public EquipmentObject OuterwearObj
	{
		get
		{
			return outerwearObj;
		}
	}

	public EquipmentObject ToolObj
	{
		get
		{
			return toolObj;
		}
	}

	public ItemInstance ToolItem
	{
		get
		{
			return toolItem;
		}
	}

	public EquipmentObject AccessoryObj
	{
		get
		{
			return accessoryObj;
		}
	}

	public Outerwear CurrentOuterwear
	{
		get
		{
			// Null when there is no outerwear object or when it shows the default outerwear, so
			// callers see only real, poolable outerwear.
			return !(outerwearObj != null) || !(outerwearObj.CurrentEquipment != B.worldGeneration.DefaultOuterwear) ? null : (Outerwear)(object)outerwearObj.CurrentEquipment;
		}
	}

	public ToolWeapon CurrentToolWeapon
	{
		get
		{
			return !(toolObj != null) ? null : (ToolWeapon)(object)toolObj.CurrentEquipment;
		}
	}

	public Accessory CurrentAccessory
	{
		get
		{
			return !(accessoryObj != null) ? null : (Accessory)(object)accessoryObj.CurrentEquipment;
		}
	}

	public Ammunition(Character character)
	{
		this.character = character;
		// Picks up an already active OuterwearObject under the character as the starting
		// outerwear; the tool and accessory slots start empty.
		outerwearObj = character.GetComponentsInChildren<OuterwearObject>().Find((OuterwearObject obj) => { return obj.gameObject.activeSelf; });
	}

	/// <summary>
	/// Exchanges outerwear between two characters without touching any pool; both outerwearObj
	/// fields must be non-null, as they are dereferenced below.
	/// </summary>
	public static void SwapOuterwear(Ammunition leftAmmo, Ammunition rightAmmo)
	{
		// Both current values are read before either object is deactivated, so each side still
		// reports what it wore.
		Outerwear currentOuterwear = leftAmmo.CurrentOuterwear;
		Outerwear currentOuterwear2 = rightAmmo.CurrentOuterwear;

		leftAmmo.outerwearObj.SetActive(false);
		rightAmmo.outerwearObj.SetActive(false);

		// Each side gets the other's outerwear, with the default standing in for none.
		Outerwear outerwear = currentOuterwear2 ?? B.worldGeneration.DefaultOuterwear;
		Outerwear outerwear2 = currentOuterwear ?? B.worldGeneration.DefaultOuterwear;

		// Outerwear with SwitchOffWholeModel hides the whole model mesh, and any other outerwear
		// shows it again.
		if (leftAmmo.character.ModelMesh != null)
		{
			leftAmmo.character.ModelMesh.SetActive(!outerwear.SwitchOffWholeModel);
		}
		if (rightAmmo.character.ModelMesh != null)
		{
			rightAmmo.character.ModelMesh.SetActive(!outerwear2.SwitchOffWholeModel);
		}

		leftAmmo.outerwearObj = outerwear.CreateEquipmentObj(leftAmmo.character);
		rightAmmo.outerwearObj = outerwear2.CreateEquipmentObj(rightAmmo.character);

		leftAmmo.AmmoChanged();
		rightAmmo.AmmoChanged();

		Hero hero = rightAmmo.character.Entity.Instance as Hero;
		if (hero != null)
		{
			hero.DefrostJacket();
		}
		hero = leftAmmo.character.Entity.Instance as Hero;
		if (hero != null)
		{
			hero.DefrostJacket();
		}
	}

	public void AttachOuterwear(ItemInstance outerwear, ItemsPool pool, bool init = false)
	{
		// Packs the item name, the entity name and its grid position into a TaskData; init travels
		// as useItem.
		TaskData data = default(TaskData);
		data.taskName = outerwear.item.name;
		data.propsName = character.Entity.name;
		data.gridPosition = character.Entity.GridPosition;
		data.useItem = init;

		R.game.regime.AttachOuterwear(character, data);
	}

	public void StartAttachOuterwear(ItemInstance outerwear, ItemsPool pool, bool init = false)
	{
		// If the pool cannot give up the item, nothing changes and no event is raised.
		if (!pool.TakeItem(outerwear, character.Entity))
		{
			return;
		}

		// During init the worn outerwear is not returned to the pool, which avoids putting items
		// back while the setup runs.
		if (CurrentOuterwear != null && !init)
		{
			pool.ReturnItems(CurrentOuterwear, character.Entity);
		}

		outerwearObj.SetActive(false);
		// An instance without an item falls back to the default outerwear.
		Outerwear outerwear2 = (Outerwear)(object)outerwear.item ?? B.worldGeneration.DefaultOuterwear;
		if (character.ModelMesh != null)
		{
			character.ModelMesh.SetActive(!outerwear2.SwitchOffWholeModel);
		}
		outerwearObj = outerwear2.CreateEquipmentObj(character);

		// The wear sound is skipped during init.
		if (!init)
		{
			SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.wearJacketSound);
		}
		AmmoChanged();

		Hero hero = character.Entity.Instance as Hero;
		if (hero != null)
		{
			hero.DefrostJacket();
		}
	}

	public void DetachOuterwear(ItemsPool items = null)
	{
		R.game.regime.DetachOuterwear(character);
	}

	public void StartDetachOuterwear(ItemsPool items = null)
	{
		if (CurrentOuterwear == null)
		{
			return;
		}

		items = items ?? Items;
		// When the pool refuses the item, listeners are still notified but the outerwear stays on.
		if (!items.ReturnItems((Item)(object)CurrentOuterwear, character.Entity))
		{
			AmmoChanged();
			return;
		}

		outerwearObj.SetActive(false);
		if (character.ModelMesh != null)
		{
			character.ModelMesh.SetActive(true);
		}
		// The default outerwear replaces the removed one, so the slot still holds an object.
		outerwearObj = B.worldGeneration.DefaultOuterwear.CreateEquipmentObj(character);
		AmmoChanged();
	}

	public void AttachToolWeapon(ItemInstance tool)
	{
		AttachTool(tool, ref toolObj);
	}

	public void DetachToolWeapon()
	{
		DetachTool(ref toolObj);
	}

	public void AttachAccessory(ItemInstance accessory)
	{
		AttachTool(accessory, ref accessoryObj);
	}

	public void DetachAccessory()
	{
		DetachTool(ref accessoryObj);
	}

	/// <summary>
	/// Detaching returns the item of the slot that obj stands in, toolItem or accessoryItem.
	/// </summary>
	private void DetachTool(ref EquipmentObject obj)
	{
		if (obj == null)
		{
			return;
		}

		// On failure the slot keeps its object and item, and only the event fires.
		if (!Items.ReturnItems(obj == toolObj ? toolItem : accessoryItem, character.Entity))
		{
			AmmoChanged();
			return;
		}
		if (obj == toolObj)
		{
			toolItem = null;
		}
		else
		{
			accessoryItem = null;
		}
		// The object is destroyed and the field is cleared through the ref, so the slot is empty.
		Object.Destroy(obj.gameObject);
		obj = null;
		AmmoChanged();
	}

	/// <summary>
	/// Takes equipment from the character's pool. If the slot is occupied, its current equipment
	/// goes back to the pool first and its object is destroyed. A null equipment therefore just
	/// leaves the slot empty.
	/// </summary>
	private void AttachTool(ItemInstance equipment, ref EquipmentObject obj)
	{
		if (!Items.TakeItem(equipment, character.Entity))
		{
			return;
		}

		if (obj != null)
		{
			Items.ReturnItems(obj.CurrentEquipment, character.Entity);
			if (obj == toolObj)
			{
				toolItem = null;
			}
			else
			{
				accessoryItem = null;
			}
			Object.Destroy(obj.gameObject);
			obj = null;
		}

		if (equipment != null)
		{
			obj = ((EquipmentTool)(object)equipment.item).CreateEquipmentObj(character);
			// obj now holds the new object, so this comparison tells whether the ref points at
			// toolObj or accessoryObj.
			if (obj == toolObj)
			{
				toolItem = equipment;
			}
			else
			{
				accessoryItem = equipment;
			}
		}

		AmmoChanged();
	}

	private void AmmoChanged()
	{
		// Raising an event that has no subscribers would throw, hence this check.
		if (OnAmmoChanged == null)
		{
			return;
		}
		OnAmmoChanged();
	}
}
