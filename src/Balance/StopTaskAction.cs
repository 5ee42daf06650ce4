/*
 * Ends a character's task, either the one given or the active one. It first returns the cancel
 * actions of the task's scheduled action and pre-action, then stops early if that task is no
 * longer active. A completed task yields an equipment detach and both post-actions and unlocks its
 * required items; a cancelled one yields a detach and the cancel action and returns its items.
 * Both paths then end any item task, clear ActiveTask, reset the potential task, unblock the
 * holder, stop the task and report progress.
 */
using System;
using FullInspector;
using System.Collections.Generic;

namespace Balance
{
    [InspectorDropdownName("StopTaskAction")]
    public class StopTaskAction : ICharacterModifyAction
    {
        /// <summary>
        /// When true, the task's lifetime is reset as the very last step.
        /// </summary>
        [UnityEngine.SerializeField]
        [Obsolete("Field should be set via inspector only! Normal routine is in CharacterEntity->UpdateTime->currentTask.TryRestartTask.")]
        private bool resetLifeTimeAnyway;

        /// <summary>
        /// When true, a cancelled task's items are not returned, an item task's item is not given
        /// back and the flag is passed on to ResetPotentialTask.
        /// </summary>
        [UnityEngine.SerializeField]
        [Obsolete("Field should be set via inspector only! Normal routine is in StopTaskAction and OnScheduledStopTaskAction.")]
        bool spendItemsAnyway;

        /// <summary>
        /// Null means stop whatever task is active when Handle runs; the field is cleared at the
        /// end, so a reused instance again targets the active task.
        /// </summary>
        private TaskInstance task;

        public StopTaskAction()
        {
        }

        public StopTaskAction(TaskInstance task)
        {
            this.task = task;
        }

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
        {
            if (task == null)
                task = context.ActiveTask;

            // With no task at all, only the potential task and any item task are cleared.
            if (task == null) {
                context.PotentialTask = null;
				StopItemTask (context, false);
                yield break;
            }

            if (task.task.onScheduledAction is ICharacterModifyActionCancel)
            {
                foreach (var subAction in ((ICharacterModifyActionCancel)task.task.onScheduledAction).Cancel(context))
                {
                    yield return subAction;
                }
            }

            if (task.task.preAction is ICharacterModifyActionCancel)
            {
                foreach (var subAction in ((ICharacterModifyActionCancel)task.task.preAction).Cancel(context))
                {
                    yield return subAction;
                }
            }

            // The cancel actions above have already been returned even when the task turns out not
            // to be the active one here.
            if (context.ActiveTask != task)
            {
                LogModule<LogModuleConfigs.Global>.e(
                    "Task not matched. In context {0}, but stop {1}. Maybe equipment was broken?",
                    context.ActiveTask != null ? context.ActiveTask.task.name : "(NULL)",
                    task != null ? task.task.name : "(NULL)");
				
                yield break;
            }

            if (task.IsCompleted)
            {
                if (task.task.RequiredEquipmentItem != null) {
                    yield return GetDetachEquipment (task, task.task.RemoveOnComplete);
                }

				// A pending decision suppresses both post-actions; otherwise the task instance's
				// custom post-action comes before the task's own.
				if (context.Instance.MakingDecision == null) {
					yield return task.CustomPostAction;

					yield return task.task.postAction;
				}

                // For tasks that reset on cancel, each lock context of each required item is
                // released, consuming the item only if it is a ConsumableItem; e.g. a consumable
                // held under two contexts is unlocked twice, both times consumed.
                if (task.task.ResetWhenCancel && task.task.RequiredItems != null)
                {
                    foreach (var i in task.task.RequiredItems)
                    {
                        foreach (var l in context.GetLockContexts(i))
                        {
                            ItemInstance item = context.Items[l];
                            bool use = (i.item is ConsumableItem);
                            item.Unlock(l, use, context);
                        }
                    }
                }
					
                if (task.OnCompleteAction != null)
                    task.OnCompleteAction();

                R.game.regime.NetLog(
                    "{0} finished task {1} on {2}.",
                    context.Description.name,
                    task.task.name,
                    task.TaskHolder == null ? "(null)" : task.TaskHolder.caption);
            }
            else
            {
                if (task.task.RequiredEquipmentItem != null)
                {
                    yield return GetDetachEquipment(task, false);
                }

                yield return task.task.onCancelAction;

                // Items are given back only for tasks that reset on cancel; otherwise they are
                // left as they are.
                if (!spendItemsAnyway && task.task.ResetWhenCancel && task.task.RequiredItems != null)
                {
                    IEnumerable<ItemInstance> items = task.task.RequiredItems;
                    
                    foreach (var i in items)
                    {
                        ItemInstance item = context.Items[i, false];
                        context.Items.ReturnItems(item, context);
                    }
                }

                R.game.regime.NetLog(
                    "{0} cancelled task {1} on {2}.",
                    context.Description.name,
                    task.task.name,
                    task.TaskHolder == null ? "(null)" : task.TaskHolder.caption);
            }

			// Reads the task field, so it must run before that field is cleared at the end.
			StopItemTask (context, task.IsCompleted);

			// Cleared just before ActiveTask is set to null, while ActiveTask still refers to the
			// stopped task.
			context.ActiveTask.PotenialInProgress = false;

            context.ActiveTask = null;

            context.ResetPotentialTask(this.spendItemsAnyway);
            
			task.IsTaskHolderBlocked = false;
			
			task.Stop();
			
			R.game.progress.OnTaskChanged(task);

            if (this.resetLifeTimeAnyway)
            {
                task.lifeTime.Reset();
            }

            this.task = null;
        }


        /// <summary>
        /// Builds a detach for the task's required equipment; removeOnComplete sets whether the
        /// item itself is removed, and only the completed branch passes the task's
        /// RemoveOnComplete.
        /// </summary>
        DetachEquipmentAction GetDetachEquipment(TaskInstance taskIns, bool removeOnComplete = false)
        {
            DetachEquipmentAction detach = new DetachEquipmentAction();
            detach.Equipment = taskIns.task.RequiredEquipmentItem;
            detach.RemoveItem = removeOnComplete;
            return detach;
        }

		/// <summary>
		/// Ends a task that was started from an item: it finds the item by character in ItemTasks,
		/// removes the task and the mapping and rebuilds the locator. It then consumes the item
		/// when use is true, or else adds one unit back unless spendItemsAnyway is set. A character
		/// with no item task is left untouched.
		/// </summary>
		private void StopItemTask(CharacterEntity context, bool use)
		{

			ItemInstance instance;

			if (!context.Items.ItemTasks.TryGetValue (context, out instance))
				return;

			context.Tasks.Remove (task);

			context.Items.ItemTasks.Remove (context);
			context.Instance.Locator.RebuildTasks (context.Tasks);


			if (use) {
				context.OnUseItem(instance);
			} else if (!spendItemsAnyway) {
				context.Items.AddItems (new ItemInstance (instance.item, 1));
			} 



		}
    }
}
