/*
 * Releases each listed item under every lock context the character holds for it, consuming the
 * item when UseItems is set. For each item with at least one successful unlock, it returns the
 * item's use or unlock action. It then refreshes the item pool.
 */
using FullInspector;
using System.Collections.Generic;
using UnityEngine;

namespace Balance
{
	[InspectorDropdownName("Unlock\\Use Item")]
	public class UnlockItemsAction : ICharacterModifyAction
	{
		#region ICharacterModifyAction implementation

		IEnumerable<ICharacterModifyAction> ICharacterModifyAction.Handle (CharacterEntity context)
		{
			foreach (var i in items) {
				// An index of -1 looks the item up by instance, with false passed to the indexer;
				// any other index selects that inventory slot.
				ItemInstance item = i.Index == -1 ? context.Items [i, false] : context.Items [i.Index];
				
                var unlocked = false;
				
                foreach (var l in context.GetLockContexts(item))
                {
					if (item.Unlock (l, UseItems, context))
					{
						unlocked = true;
					}
				}
				
				// One follow-up action per item, however many lock contexts succeeded.
				if (unlocked) {
					ICharacterModifyAction action = UseItems ? i.item.useAction : i.item.unlockAction;
					
                    yield return action;
				}
			}

			context.Items.RefreshItemsPool();
		}

		#endregion

		public bool UseItems { get; set; }

		public ItemInstance[] items { get; set; }
	}
}
