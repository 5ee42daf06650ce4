/*
 * Undoes the setup made for a scheduled task that is being stopped. It returns a detach for any
 * required equipment and the cancel actions of the scheduled action. When the task has zero active
 * time, it also gives the required items back and returns the scheduled-cancel actions. It then
 * unblocks the task holder and detaches the tool weapon.
 */
using FullInspector;
using System.Collections.Generic;

namespace Balance
{
	[InspectorDropdownName(null)]
	public class OnScheduledStopTaskAction : ICharacterModifyAction
	{
		private bool spendItemsAnyway;

		private TaskInstance task;

        public OnScheduledStopTaskAction(TaskInstance task, bool spendItemsAnyway)
		{
			this.task = task;
			this.spendItemsAnyway = spendItemsAnyway;
		}

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			// A null task makes this a no-op.
			if (task == null)
				yield break;

			if (task.task.RequiredEquipmentItem != null) {
				var detach = new DetachEquipmentAction ();
				detach.Equipment = task.task.RequiredEquipmentItem;
				yield return detach;
			}

            if (task.task.onScheduledAction is ICharacterModifyActionCancel)
            {
                foreach (var subAction in ((ICharacterModifyActionCancel)task.task.onScheduledAction).Cancel (context)) {
                    yield return subAction;
                }
            }

            // Zero active time means the task never ran, so the items locked when it was scheduled
            // are handed back, unless spendItemsAnyway keeps them spent.
            bool wasNotActive = task.lifeTime.activeTime == 0;
			if (!spendItemsAnyway && wasNotActive) {
                IEnumerable<ItemInstance> items = task.task.RequiredItems;

				foreach (var i in items) {
                    ItemInstance item = context.Items[i, false];
					context.Items.ReturnItems (item, context);
				}

				if (task.task.onScheduledCancel is ICharacterModifyActionCancel)
				{
					foreach (var subAction in ((ICharacterModifyActionCancel)task.task.onScheduledCancel).Cancel (context))
						yield return subAction;
				}
			}

			// These last steps run only once the caller has enumerated the whole sequence.
			task.IsTaskHolderBlocked = false;
			context.Ammo.DetachToolWeapon ();
		}
	}
}
