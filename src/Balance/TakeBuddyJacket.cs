/*
 * Lets a character take everything from the character that holds its active task. A loot tooltip
 * lists what will be gained, and the other's outerwear is detached into the taker's items. When
 * the two inventories differ, all of the other's readable items move over and the other's
 * inventory is emptied. A holder that is not a character ends the action at once.
 */
using System.Collections.Generic;

namespace Balance
{
    public class TakeBuddyJacket : ICharacterModifyAction
    {
        #region ICharacterModifyAction implementation

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
        {
            CharacterEntity self = context;
            CharacterEntity other = self.ActiveTask.TaskHolder as CharacterEntity;

            if (other == null)
            {
                yield break;
            }

            FindLootTooltip.ShowTooltip(self, this.NewItems(context, other));

            other.Ammo.DetachOuterwear(self.Items);

            // Skipped when both share one inventory, since RemoveAll would then wipe the items
            // just counted as gained.
            if (other.Items != context.Items)
            {
                foreach (var item in other.Items.ReadableItems)
                {
                    context.Items.AddItems(item, true);
                }

                other.Items.RemoveAll();
            }
        }

        #endregion

        /// <summary>
        /// Mirrors Handle: it yields the readable items only when the inventories differ, plus one
        /// unit of the current outerwear if there is any.
        /// </summary>
        private IEnumerable<ItemInstance> NewItems(CharacterEntity self, CharacterEntity other)
        {
            if (self.Items != other.Items)
            {
                foreach (var item in other.Items.ReadableItems)
                {
                    yield return item;
                }
            }

            if (other.Ammo.CurrentOuterwear != null)
            {
                yield return new ItemInstance(other.Ammo.CurrentOuterwear, 1);
            }
        }
    }
}
