/*
 * Unlocks the item held by one specific lock, or consumes it when UseItems is set, finding the
 * item by looking the lock up in the inventory. If that succeeds it returns the item's use or
 * unlock action, and the item pool is refreshed in either case.
 */
using System.Collections.Generic;
using FullInspector;

namespace Balance
{
	[InspectorDropdownName(null)]
	public class UnlockLockerAction : ICharacterModifyAction
	{
		public bool UseItems { get; set; }

		#region ICharacterModifyAction implementation

		public ItemLock locker { get; set; }

		public IEnumerable<ICharacterModifyAction> Handle (CharacterEntity context)
		{
            ItemInstance item = context.Items[(IItemLock)locker];

            if (item.Unlock (locker, UseItems, context))
			{
				ICharacterModifyAction action = UseItems ? locker.item.useAction : locker.item.unlockAction;

				yield return action;
			}

			context.Items.RefreshItemsPool();
		}

		#endregion


	}
}
