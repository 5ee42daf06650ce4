/*
 * Defines inspector-configured predicates that decide whether something may trigger for a given
 * character, all deriving from one abstract base. Each subclass answers through CanTrigger by
 * reading global state under R.game or the character's stats, effects, perks, equipment, items,
 * task and movement state. MultiConditionTrigger combines other conditions with Any or All logic.
 * ConditionDescription returns localized text from a key built from the runtime type name, and
 * some subclasses pass values into it. IsAvailablePlaceInInventory stores a slot count during
 * CanTrigger that its description later reads, so that description is only current after a
 * CanTrigger call.
 */
namespace Balance
{
	using System;
	using System.Linq;
	using UnityEngine;
	using FullInspector;
	
	/// <summary>
	/// Predicate methods
	/// </summary>
	[Serializable]
	public abstract class ITriggerCondition
	{
		/// <summary>
		/// Only CharactersInTheSameBuilding tests the character for null; the subclasses that read
		/// the character dereference it directly, so callers must pass a real character to those.
		/// </summary>
		public abstract bool CanTrigger(CharacterEntity character);
		
	    public virtual string ConditionDescription
	    {
	        // The key is the runtime type name plus "_description", so a HasPerkTrigger looks up
	        // "HasPerkTrigger_description"; subclasses override this to pass arguments into the
	        // text.
	        get
	        {
	            // Reflection名字查找指定翻译
	            return LC.T(GetType().Name + "_description");
	        }
	    }

	    /// <summary>
	    /// Defaults to true; in this file only ItemRequire overrides it, returning false.
	    /// </summary>
	    public virtual bool ContinueTrigger
	    {
	        get { return true; }
	    }
	}

	[Serializable]
	public class AlwaysTrigger : ITriggerCondition
	{
		public override bool CanTrigger(CharacterEntity character)
		{
			return true;
		}
	}
	
	[Serializable]
	public class IsEasyMode : ITriggerCondition
	{
		public override bool CanTrigger(CharacterEntity character)
		{
			return R.game.world.isEasyMode;
		}
	}
	
	[Serializable]
	public class IsHardMode : ITriggerCondition
	{
		public override bool CanTrigger(CharacterEntity character)
		{
			// Exactly the negation of IsEasyMode, so one of the two is always true.
			return !R.game.world.isEasyMode;
		}
	}

	[Serializable]
	public class ZoneTriggerCondition : ITriggerCondition
	{
		/// <summary>
		/// Chooses between matching the current zone's config against configs and checking the
		/// zone's position against the index range.
		/// </summary>
		[SerializeField] private bool byConfig;

		[SerializeField, InspectorShowIf("byConfig")] private ArcticZoneConfig[] configs;
		[SerializeField, InspectorHideIf("byConfig")] private Range<int> index;
		
		public override bool CanTrigger(CharacterEntity character)
		{
			var env = R.game.env;
			
			var curZone = env.world.CurrentZone;

			// With byConfig set but no current zone, control falls through to the index check
			// instead of returning.
			if (byConfig && curZone != null)
			{
				return configs.Contains(curZone.Shape.config);
			}
			
			// FindIndex gives -1 when no entity matches, so an index range that includes -1
			// matches that case.
			var myZoneIndex = env.world.ZoneEntities.FindIndex(z => z == curZone);
			
			// Both bounds are inclusive: with min 0 and max 2, zones at positions 0, 1 and 2 pass.
			return myZoneIndex >= index.min && myZoneIndex <= index.max;	
		}
	}

	[Serializable]
	public class MultiConditionTrigger : ITriggerCondition
	{
		public ITriggerCondition[] conditions;
		public MultiConditionLogic logic;
		
		public override bool CanTrigger(CharacterEntity character)
		{
			// On an empty conditions array Any gives false and All gives true; a logic value
			// outside both cases gives false.
			switch (logic)
			{
				case MultiConditionLogic.Any:
					{
						return conditions.Any(c => c.CanTrigger(character));
					}

				case MultiConditionLogic.All:
					{
						return conditions.All(c => c.CanTrigger(character));
					}
					
				default:
					return false;
			}
		}
	}

	[Serializable]
	public class ComparsionTrigger : ITriggerCondition
	{
		[SerializeField] private CompareOperator compareOperator;
		[SerializeField] private double borderValue;
		[SerializeField] private StatType type;
		
		private enum CompareOperator
		{
			Greater,
			Less,
			GreaterOrEqual,
			LessOrEqual,
		}

		public override bool CanTrigger(CharacterEntity character)
		{
			// Each case reads the stat afresh; with border 50 and a stat of 50, Greater gives
			// false while GreaterOrEqual gives true. An operator outside the four throws.
			switch (compareOperator)
			{
				case CompareOperator.Greater:
				{
					return character.stats[type].value > borderValue;
				}
					
				case CompareOperator.GreaterOrEqual:
				{
					return character.stats[type].value >= borderValue;
				}
				
				case CompareOperator.Less:
				{
					return character.stats[type].value < borderValue;
				}

				
				case CompareOperator.LessOrEqual:
				{
					return character.stats[type].value <= borderValue;
				}
				
				default:
					throw new InvalidOperationException();
			}
		}

	    public override string ConditionDescription
	    {
	        get
	        {
	            // The operator name joins the key, for example
	            // "ComparsionTriggerLess_description", with the stat type and border value as
	            // arguments.
	            return LC.T(GetType().Name + compareOperator + "_description", type, borderValue);
	        }
	    }
	}

	[Serializable]
	public class HasEffectTrigger : ITriggerCondition
	{
		[SerializeField] private Effect effect;
		
		public override bool CanTrigger(CharacterEntity character)
		{
			return character.HasEffect(effect);
		}

	    public override string ConditionDescription
	    {
	        get { return LC.T(GetType().Name + "_description", effect.Caption); }
	    }
	}
	
	[Serializable]
	public class CharactersInTheSameBuilding : ITriggerCondition
	{
		[SerializeField] private Comparator<int> condition;
		[SerializeField] private ICharacterSelector selector;
		
		public override bool CanTrigger(CharacterEntity character)
		{
			if (character == null)
			{
				return false;
			}

			// Uses all squad heroes, or only those the selector returns, then keeps heroes whose
			// CurrentRoom is null exactly when the character's CurrentRoom is null.
			var heroes =
				(selector == null ? R.game.world.squad.Heroes : selector.GetCharacters(R.game.world.squad.Heroes))
					.Where(h => (h.CurrentRoom == null) == (character.CurrentRoom == null));

			// If the character has a room, only kept heroes in the same building are counted;
			// otherwise every kept hero counts. The character itself is counted when it is among
			// the heroes.
			var count = character.room != null
				? heroes.Count(h => h.room.Building == character.room.Building) 
				: heroes.Count();
			
			return condition.IsMet(count);
		}

		public override string ConditionDescription
		{
			get
			{
                return LC.T(GetType().Name + "_description");
			}
		}
	}

	[Serializable]
	public class HasPerkTrigger : ITriggerCondition
	{
		[SerializeField] private Perk perk;
		
		public override bool CanTrigger(CharacterEntity character)
		{
			return character.Description.perks.Contains(perk);
		}

	    public override string ConditionDescription
	    {
	        get { return LC.T(GetType().Name + "_description", perk.Caption); }
	    }
	}
	
	[Serializable]
	public class HasNoEffectTrigger : ITriggerCondition
	{
		[SerializeField] private Effect effect;
		
		public override bool CanTrigger(CharacterEntity character)
		{
			return !character.HasEffect(effect);
		}
		
	    public override string ConditionDescription
	    {
	        get { return LC.T(GetType().Name + "_description", effect.Caption); }
	    }
	}
	
	[Serializable]
	public class HasEffectOverPeriod : ITriggerCondition
	{
		[SerializeField] private Effect effect;
		[SerializeField] private float periodInSeconds;
		[SerializeField] private bool rise;
		
		public override bool CanTrigger(CharacterEntity character)
		{
			// Takes the first effect instance whose effect matches; no instance means false.
			var effectInst = character.Effects.Find((x) => x.effect == effect);
			
			if (effectInst == null)
			{
				return false;
			}
			
			// With rise set, the condition holds only on the update where active time crosses the
			// period: period 5, previous 4.9 and current 5.1 give true, but the next update, with
			// previous 5.1, gives false.
			return effectInst.lifeTime.activeTime >= periodInSeconds &&
			       (!rise || effectInst.lifeTime.prevActiveTime < periodInSeconds);
		}
		
		public override string ConditionDescription
		{
			get { return LC.T(GetType().Name  + "_description", effect.Caption); }
		}
	}
	
	
	[Serializable]
	public class EquipmentRequire : ITriggerCondition
	{
		/// <summary>
		/// When set, any item in the chosen slot type satisfies the condition; otherwise the
		/// specific equipment is required.
		/// </summary>
		[SerializeField] private bool any;
		[SerializeField, InspectorShowIf("any")] private EquipmentType equipmentType;
		[SerializeField, InspectorHideIf("any")] private Equipment equipment;
        
		public bool canBeBroken;

		public bool IsKnown
		{
			get { return R.game.world.squad.KnownEquipment.Contains(this.equipment); }
		}

		public Equipment Equipment
		{
			set { this.equipment = value; }
			
			get { return this.equipment; }
		}

		private enum EquipmentType
		{
			Outerwear,
			ToolWeapon,
			Accessory,
		}

		public override bool CanTrigger(CharacterEntity character)
		{
			if (any)
			{
				// The switch has no default, so an unlisted slot type falls through to the final
				// false.
				switch (equipmentType)
				{
					case EquipmentType.Accessory:
						return character.Ammo.CurrentAccessory != null;
					case EquipmentType.Outerwear:
						return character.Ammo.CurrentOuterwear != null;
					case EquipmentType.ToolWeapon:
						return character.Ammo.CurrentToolWeapon != null;
				}
			}
			else
			{
				// Outerwear and accessories must be worn; a tool weapon also passes when one is
				// available among the character's items, counting broken ones only if canBeBroken
				// is set. Equipment of any other type gives false.
				if (equipment is Outerwear)
				{
					return character.Ammo.CurrentOuterwear == equipment;
				}

				if (equipment is ToolWeapon)
				{
					return character.Ammo.CurrentToolWeapon == equipment || 
						   character.Items.HasAvailableItems(equipment, 1, considerBroken: canBeBroken);
				}

				if (equipment is Accessory)
				{
					return character.Ammo.CurrentAccessory == equipment;
				}
			}
			
			return false;
		}
		
		public override string ConditionDescription
		{
			get { return LC.T(this.GetType().Name + "_description", equipment.Caption); }
		}
	}
	
	[Serializable]
	public class ItemRequire : ITriggerCondition
	{
		[SerializeField] private ItemInstance item;

		public ItemInstance Item
		{
			get { return this.item; }
		}

		public bool IsToolWeapon
		{
			get { return this.item.item is ToolWeapon; }
		}
		
		public override bool CanTrigger(CharacterEntity character)
		{
			return character.Items.HasAvailableItems(this.item);
		}

		public override string ConditionDescription
		{
			get { return LC.T(GetType().Name + "_description", item.item.Caption, item.Amount); }
		}

	    /// <summary>
	    /// Set to false, unlike every other condition in this file.
	    /// </summary>
	    public override bool ContinueTrigger
	    {
	        get { return false; }
	    }
	}
	
	[Serializable]
	public class HasNoEquipment : ITriggerCondition
	{
		[SerializeField] private Equipment equipment;

		public override bool CanTrigger(CharacterEntity character)
		{
			// True unless this exact equipment is worn in its matching slot; inventory items are
			// not checked, and other equipment types give true.
			if (equipment is Outerwear)
			{
				return character.Ammo.CurrentOuterwear != equipment;
			}
			
			if (equipment is ToolWeapon)
			{
				return character.Ammo.CurrentToolWeapon != equipment;
			}
			
			if (equipment is Accessory)
			{
				return character.Ammo.CurrentAccessory != equipment;
			}
			
			return true;
		}
		
		public override string ConditionDescription
		{
			get { return LC.T(this.GetType().Name + "_description", equipment.Caption); }
		}
	}
	
	[Serializable]
	public class CharacterStateRequire : ITriggerCondition
	{
		[SerializeField] private bool not;
		[SerializeField] private CharacterState.StateType state;

		public override bool CanTrigger(CharacterEntity character)
		{
			// Acts as an exclusive or: with not false the current state must equal state, with not
			// true it must differ.
			return !((character.Instance.CurrentState == state) == not);
		}
		
		public override string ConditionDescription
		{
			get { return LC.T(this.GetType().Name + "_description", LC.T(state.GetType().Name)); }
		}
	}
	
	[Serializable]
	public class ActiveTask : ITriggerCondition
	{
		private enum CompareOperator
		{
			HasActiveTask,
			HasNotActiveTask,
		}
		
		[SerializeField, InspectorShowIf("compareOperator", CompareOperator.HasActiveTask)]
		private bool cantBeCompleted;

		[SerializeField] private CompareOperator compareOperator;
		public bool useList;
		
		[InspectorShowIf("useList")]
		public Task[] tasks;

		public override bool CanTrigger(CharacterEntity character)
		{
			TaskInstance activeTaskInstance = character.ActiveTask;
			
			switch (compareOperator)
			{
				case CompareOperator.HasNotActiveTask:
				{
					// Without useList any active task makes this false; with useList, an active
					// task outside the list still passes, and an empty list always passes.
					return activeTaskInstance == null || 
					       (useList && tasks.All(t => t != activeTaskInstance.task));
				}

				case CompareOperator.HasActiveTask:
				{
					// Needs an active task, which must be unfinished when cantBeCompleted is set
					// and must appear in tasks when useList is set.
					return activeTaskInstance != null &&
					       (!cantBeCompleted || !activeTaskInstance.IsCompleted) &&
					       (!useList || tasks.Any(t => t == activeTaskInstance.task));
				}
					
				default:
					return false;
			}
		}
	}

	[Serializable]
	public class IsRunningCondition : ITriggerCondition
	{
		[SerializeField] private bool isRunning;
		[SerializeField] private bool isWalking;
		
		public override bool CanTrigger(CharacterEntity character)
		{
			// Both flags accept running or walking, one flag accepts only that motion, and neither
			// flag requires the character to be doing neither.
			if (isRunning && isWalking)
			{
				return character.Instance.IsRunning || character.Instance.Goes;
			}

			if (isRunning)
			{
				return character.Instance.IsRunning;
			}

			if (isWalking)
			{
				return character.Instance.Goes;
			}

			return !character.Instance.IsRunning && !character.Instance.Goes;
		}
	}

	[Serializable]
	public class IsSelectedDeselected : ITriggerCondition
	{
		[SerializeField] private bool isDeselected;

		public override bool CanTrigger(CharacterEntity character)
		{
			var isSelected = character.Instance.IsThisSelected;
			
			if (isDeselected)
			{
				isSelected = !isSelected;
			}
			
			return isSelected;
		}
	}

	[Serializable]
	public class IsAvailablePlaceInInventory : ITriggerCondition
	{
		[SerializeField] private ItemInstance[] items;
		/// <summary>
		/// Filled by CanTrigger and read by ConditionDescription, so the description shows 0 until
		/// CanTrigger has run, then the count from its last run.
		/// </summary>
		private int count;

		public IsAvailablePlaceInInventory(ItemInstance[] items)
		{
			this.items = items;
		}

		public override string ConditionDescription
		{
			get { return LC.T(this.GetType().Name + "_description", this.count); }
		}

		public override bool CanTrigger(CharacterEntity character)
		{
			this.count = character.Items.SlotsNeeded(this.items);
			
			return character.Items.HasFreeSlots(this.items);
		}
	}

	[Serializable]
	public class ProbabilityRule : ITriggerCondition
	{
		[InspectorComment(CommentType.Error, "Inversed probaility! (0 - always trigger, 1 - never trigger)")]
		[SerializeField] private bool useRandomSettings;
		[SerializeField] private double probability;
		[SerializeField, InspectorShowIf("useRandomSettings")] private RandomTag randomTag;
	
		public override bool CanTrigger(CharacterEntity context)
		{
			// Without random settings it fires when a uniform draw exceeds probability, so 0.3
			// fires about 70% of the time; with settings the complement, here 0.7, goes to the
			// random controller for the chosen tag.
			return !useRandomSettings 
				? R.game.regime.GetLogicRandom().NextDouble() > probability 
				: R.game.world.randomController.GetRandom(randomTag, 1f - (float)probability);
		}
	}
	
	/// <summary>
	/// Carring condition
	/// </summary>
	[Serializable]
	public class CarryCondition : ITriggerCondition
	{
		enum CarryType
		{
			Any,
            Hero,
            Props,
		}

		[SerializeField]
		private bool carried;

		[SerializeField]
		private bool carrier;


		[SerializeField, InspectorShowIf("carrier")]
		private CarryType what;
		[SerializeField, InspectorShowIf("what", CarryType.Props)]
		private ITaskHolderSelector selector;

		public override bool CanTrigger(CharacterEntity context)
		{
			// Neither flag set means the character is neither being carried nor carrying anything.
			if (!carried && !carrier)
			{
				var carriedObject = context.Instance.Carried;
				return context.Instance.Carrier == null && carriedObject == null;
			}

			// When both flags are set, carried wins and carrier is never checked.
			if (carried)
			{
				return context.Instance.Carrier != null;
			}

			if (carrier)
			{
				var carriedObject = context.Instance.Carried;
				switch (what)
				{
				    case CarryCondition.CarryType.Any:
				        return carriedObject != null;

					case CarryCondition.CarryType.Hero:
					{
					    return carriedObject is Character;
				    }
					// Props needs the carried object to be IProps and the selector to return at
					// least one task holder for its base entity; a non-IProps object breaks out to
					// false.
					case CarryType.Props:
					{
						var propsHolder = carriedObject as IProps;
						if (propsHolder == null)
						{
							break;
						}

						return selector.GetTaskHolders(new[] {propsHolder.BaseEntity}).Any();
					}
				}
			}

			return false;
		}
	}
	
}
