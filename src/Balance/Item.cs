/*
 * Defines balance data for items. Item carries its tags, icon, durability values and action hooks,
 * and builds its caption and description from localized keys taken from its name. Equipment adds
 * optional equip or disarm animations and a factory for the in-world EquipmentObject.
 * EquipmentTool makes that object from a prefab and names its default bone as the target.
 * ItemBudgetTable turns per-day ranges into item counts for a game. The restriction and addiction
 * info classes localize their stored message on read.
 */
using System;
using System.Collections.Generic;
using FullInspector;
using UnityEngine;
using Random = System.Random;

namespace Balance
{
	/// <summary>
	/// ItemInstance.IsUseable is true for this type and its subclasses, such as FoodItem.
	/// </summary>
	public class ConsumableItem : Item
	{
		public ConsumableItem()
		{
		}
	}

	public abstract class Equipment : Item
	{
		public bool EquipItemAnimationRequire
		{
			get;
			private set;
		}

		/// <summary>
		/// The inspector shows the pair only while EquipItemAnimationRequire is true.
		/// </summary>
		[InspectorShowIf("EquipItemAnimationRequire")]
		public KeyValuePair<CharacterEquipDisarmToolAnimations, CharacterEquipDisarmToolAnimations> EquipDisarmPair
		{
			get;
			private set;
		}

		protected Equipment()
		{
		}

		public abstract EquipmentObject CreateEquipmentObj(Character character);

		public abstract string GetTargetName();
	}

	public abstract class EquipmentTool : Equipment
	{
		[SerializeField]
		private AssetRef<GameObject> obj;
		public string DefaultBone
		{
			get;
			private set;
		}

		protected EquipmentTool()
		{
		}

		public override EquipmentObject CreateEquipmentObj(Character character)
		{
			// Each call makes a new copy of the prefab. An EquipmentObject already on it is
			// reused, or one is added, and the copy is then bound to the character and this
			// equipment.
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(obj.asset);
			EquipmentObject equipmentObject = gameObject.GetComponent<EquipmentObject>();
			if (equipmentObject == null)
				equipmentObject = gameObject.AddComponent<EquipmentObject>();
			equipmentObject.Init(character, this);
			return equipmentObject;
		}

		public override string GetTargetName()
		{
			// The default bone name serves as the target name.
			return DefaultBone;
		}
	}

	public class FoodItem : ConsumableItem
	{
		public FoodItem()
		{
		}
	}

	public class Item : BalanceObject<Item>, IViewable
	{
		[SerializeField]
		private ItemTag[] tags;
		[SerializeField]
		private AssetRef<Sprite> icon;
		public double durability;
		/// <summary>
		/// ItemInstance clamps its durability between 0 and this value and copies durability as its
		/// starting value.
		/// </summary>
		public double maxDurability = 100.0;
		public double durabilityConsumption = 1.0;
		public ItemKindTag kind;

		public bool CustomBrokenIcon
		{
			get;
			private set;
		}

		[InspectorShowIf("CustomBrokenIcon")]
		public AssetRef<Sprite> BrokenIcon
		{
			get;
			private set;
		}

		public bool CustomBrokenTooltip
		{
			get;
			private set;
		}

		[InspectorShowIf("CustomBrokenTooltip")]
		public string BrokenTooltip
		{
			get;
			private set;
		}

		public ICharacterModifyAction getAction
		{
			get;
			private set;
		}

		public ICharacterModifyAction useAction
		{
			get;
			private set;
		}

		public ICharacterModifyAction lockAction
		{
			get;
			private set;
		}

		public ICharacterModifyAction unlockAction
		{
			get;
			private set;
		}

		public ICharacterModifyAction OnBreakEquipment
		{
			get;
			private set;
		}

		public string Caption
		{
			get
			{
				// Builds the localization key from the item's name, e.g. "axe" looks up
				// "axe_caption".
				return LC.T(base.name + "_caption");
			}
		}

		public string Description
		{
			get
			{
				return LC.T(base.name + "_description");
			}
		}

		public string FullDescription
		{
			get
			{
				string text = Caption;
				string description = Description;
				// The description goes on its own line only when its localized text is non-empty;
				// otherwise only the caption is returned.
				if (!string.IsNullOrEmpty(description))
				{
					return text + Environment.NewLine + description;
				}
				return text;
			}
		}

		public Task UseTask
		{
			get;
			private set;
		}

		public CommonProps ModelPrefab
		{
			get;
			private set;
		}

		/// <summary>
		/// Return the sprite of the balance object.
		/// </summary>
		public Sprite Icon
		{
			get
			{
				return icon;
			}
		}
	}

	public class ItemRestrictionInfo
	{
		public Item item;
		[SerializeField]
		private string message;

		/// <summary>
		/// Gets the message to be displayed.
		/// </summary>
		public string Message
		{
			get
			{
				return LC.T(message);
			}
		}
	}

	public class ItemAddictionInfo
	{
		public Item item;
		public float time;
		[SerializeField]
		private string message;
		/// <summary>
		/// Gets the message to be displayed.
		/// </summary>
		public string Message
		{
			get
			{
				return LC.T(message);
			}
		}

		public Effect effectToApply;
	}

	public class ItemBudgetTable : BalanceObject<ItemBudgetTable>
	{
		[SerializeField]
		private ItemBudgetTable.ItemBudget[] items;
		[SerializeField]
		private float daysInGame;

		public ItemBudgetTable()
		{
		}

		public ItemBudgetTable.ItemBudget[] Items
		{
			get
			{
				return items;
			}
		}

		public virtual List<ItemBudgetTable.ItemBudget> GenerateItems(Random rnd, int personageCount)
		{
			List<ItemBudgetTable.ItemBudget> list = new List<ItemBudgetTable.ItemBudget>();
			// Builds new ItemBudget entries, so the table's own entries keep a count of zero. The
			// tasks array is shared by reference, and isQuest is not copied.
			foreach (ItemBudget itemBudget in this.items)
			{
				ItemBudget itemBudget2 = new ItemBudget();
				itemBudget2.item = itemBudget.item;
				// The per-day rate drawn from the range is multiplied by daysInGame and rounded
				// up. For example, a draw of 0.73 with daysInGame 10 gives 7.3, which becomes 8.
				itemBudget2.count = Mathf.CeilToInt(rnd.Range(itemBudget.range.min, itemBudget.range.max) * this.daysInGame);
				itemBudget2.tasks = itemBudget.tasks;
				list.Add(itemBudget2);
			}
			return list;
		}

		public class ItemBudget
		{
			public Item item;
			[HideInInspector]
			public bool isQuest;
			public Range<float> range;
			[HideInInspector]
			public int count;
			public ItemBudgetTable.ItemBudget.TaskProbability[] tasks;

			public class TaskProbability
			{
				public Task task;
				public Range<int> amount;
			}
		}
	}
}
