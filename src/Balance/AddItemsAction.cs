/*
 * Adds the items from GetItems to the character. Non-heroes always get them through Items.Add. A
 * hero's item goes to the pouch instead when its own equipment slot is empty, or when this action
 * is flagged and the item is useable while fewer than four quick slots are counted.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Balance
{
	/// <summary>
	/// Subclasses supply the items; Handle decides where each one goes.
	/// </summary>
	public abstract class AddItemsAction : ICharacterModifyAction
	{
		/// <summary>
		/// Only read as one of the conditions for sending a useable item to the pouch.
		/// </summary>
		[SerializeField]
		private bool dontShowCharacterTooltip;

		public abstract IEnumerable<ItemInstance> GetItems();

		/// <summary>
		/// Iterator: nothing runs until the caller enumerates it, and it yields no follow-up
		/// actions.
		/// </summary>
		IEnumerable<ICharacterModifyAction> ICharacterModifyAction.Handle(CharacterEntity context)
		{
            var result = this.GetItems();
            // Snapshots taken once before the loop, so items placed during this call don't change
            // the counts below.
            var inventoryItems = context.Items.InventoryItems.ToList();
            var equipItems = context.Items.EquipItems.ToList();

            foreach (var itemInstance in result)
            {
                if (!context.Instance.IsHero)
                {
                    context.Items.Add(itemInstance);
                    continue;
                }

                //if there is no item in equipment slots, put it there
                if (itemInstance.Slot != null && context.Items.GetItemInSlot(itemInstance.Slot) == null)
                {
                    ItemsPoolComponent.PutInPouch(((Hero)context.Instance).ItemsPool, itemInstance, false);
                    continue;
                }

                //check pouch size
                var leftHandSlotAvailable = context.Items.GetItemInSlot(ItemSlot.LeftHand) == null;
                var rightHandSlotAvailable = context.Items.GetItemInSlot(ItemSlot.RightHand) == null;

                // Pouch items meant for a hand slot count as hand slots that can still be filled.
                var handItemsQntAtPouch = inventoryItems.Count(i => i.Slot != null && i.Slot.slotName.Contains("Hand"));

                var freeHandSlots = (leftHandSlotAvailable ? 1 : 0) + (rightHandSlotAvailable ? 1 : 0) + (handItemsQntAtPouch);

                // Example: left hand free (1), right taken (0), one hand item in the inventory (1)
                // and two slotted equipped items give 4, which is not below 4, so the item goes
                // through Items.Add.
                var quickForSlots = equipItems.Count(i => i.HasSlot) + freeHandSlots;

                if (this.dontShowCharacterTooltip && itemInstance.IsUseable && quickForSlots < 4)
                {
                    ItemsPoolComponent.PutInPouch(((Hero)context.Instance).ItemsPool, itemInstance, needPutInInventory: false);
                }
                else
                {
                    context.Items.Add(itemInstance);
                }                
            }
            yield break;
        }
	}
}
