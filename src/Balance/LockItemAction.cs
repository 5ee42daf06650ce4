/*
 * Locks the items a task needs from a character's inventory. Handle first checks every item; if
 * any is missing, it prints one localized line per missing item for the local player and returns a
 * StopTaskAction. Otherwise it locks each item under a context from AddLockContext, returns each
 * item's lockAction and then refreshes the item pool. GetLockItems walks nested ComplexActions to
 * list the items their LockItemActions would lock.
 */
using System.Collections.Generic;
using System.Text;
using FullInspector;
using UnityEngine;

namespace Balance
{
    public class LockItemAction : ICharacterModifyAction
    {
        #region ICharacterModifyAction implementation

        IEnumerable<ICharacterModifyAction> ICharacterModifyAction.Handle(CharacterEntity context)
        {
            StringBuilder message = new StringBuilder();
			
            bool canLock = true;
			
            // Skips everything when the active task keeps its progress on cancel and its simple
            // lifetime has already partly elapsed, i.e. remainTime is below time, e.g. 3 of 5
            // left.
            if (context.ActiveTask != null && !context.ActiveTask.task.ResetWhenCancel && context.ActiveTask.lifeTime is SimpleLifeTime && ((SimpleLifeTime)context.ActiveTask.lifeTime).remainTime < ((SimpleLifeTime)context.ActiveTask.lifeTime).time)
	            yield break;
			
            foreach (ItemInstance i in items)
            {
                if (!context.Items.HasAvailableItems (i)) {
                    canLock = false;
                    string itemName = LC.T (i.item.name + "_caption");
                    message.AppendFormat (LC.T ("not_enough_items_in_inventory", itemName, i.Amount, System.Environment.NewLine));
                }
            }
			
            // No item is locked unless the check found all of them available.
            if (!canLock) {
                GamePanelLog.PrintLocal (context.Instance.IsLocalPlayer, message.ToString (), true);
				
                yield return new StopTaskAction ();
				
                yield break;
            }
				
            foreach (ItemInstance i in items)
            {
                // An index of -1 means the item is looked up by instance, with true passed to the
                // indexer; any other index selects that exact inventory slot.
                ItemInstance item = i.Index == -1 ? context.Items [i, true] : context.Items [i.Index];
                if (item.Lock (context.AddLockContext (i))) {
                    // A failed lock is only logged, and the loop goes on with the remaining items.
                    yield return i.item.lockAction;
                } else {
                    LogModule<LogModuleConfigs.Global>.e ("Can't lock item " + item.item.name);
                }
            }
			
            context.Items.RefreshItemsPool ();

        }

        #endregion

        public ItemInstance[] items {
            get;
            set;
        }

        /// <summary>
        /// Walks only ComplexAction trees, so a plain LockItemAction passed in directly yields
        /// nothing. Items come in action order, descending into each nested complex action where it
        /// appears.
        /// </summary>
        public static IEnumerable<ItemInstance> GetLockItems(ICharacterModifyAction action)
        {
            var complex = action as ComplexAction;
			
            if (complex != null) {
                foreach (var a in complex.Actions) {
                    var lockItem = a as LockItemAction;
					
                    if (lockItem != null) {
                        foreach (var i in lockItem.items)
                            yield return i;
                    }
					
                    if (a is ComplexAction) {
                        foreach (ItemInstance i in GetLockItems(a))
                            yield return i;
                    }
                }
            }
        }
    }
}
