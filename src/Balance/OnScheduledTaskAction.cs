/*
 * Prepares a character for a scheduled task. It returns an attach for any required equipment and a
 * LockItemAction for the required items if the task has not been active yet. It then marks the
 * task holder blocked, writes to the network log and finally returns the task's own scheduled
 * action.
 */
using System.Collections.Generic;
using System.Linq;
using FullInspector;

namespace Balance
{
	[InspectorDropdownName(null)]
	public class OnScheduledTaskAction : ICharacterModifyAction
	{
		private TaskInstance task;

        public OnScheduledTaskAction(TaskInstance task)
		{
			this.task = task;
		}

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			if (task.task.RequiredEquipmentItem != null) {
				yield return new AttachEquipmentAction (task.task.RequiredEquipmentItem, task.task.AnyDurability);
			}

			if (task.task.RequiredItems != null) {
				// Items are locked only on first scheduling; a task that already has active time
				// counted is not locked again.
				if (task.lifeTime.activeTime == 0) {
					var lockItems = new LockItemAction ();
					lockItems.items = task.task.RequiredItems.ToArray ();
                    yield return lockItems;
				}
			}

			task.IsTaskHolderBlocked = true;

				
			R.game.regime.NetLog("{0} scheduled task {1} on prop {2}",context.Description.name, task.task.name, task.TaskHolder == null ? "(null)" : task.TaskHolder.caption);

			yield return task.task.onScheduledAction;
		}
	}
}
