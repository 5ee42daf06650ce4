/*
 * Makes a task the character's active one. It returns a stop for any task already running, then
 * sets and logs the new task and processes its QTEs. It returns the pre-action unless a decision
 * is pending, starts the task if it is still active and reports the change to progress.
 */
using System.Collections.Generic;
using FullInspector;

namespace Balance
{
	[InspectorDropdownName(null)]
	public class StartTaskAction : ICharacterModifyAction
	{
        private TaskInstance task;

		public StartTaskAction(TaskInstance task)
		{
			this.task = task;
		}

		public IEnumerable<ICharacterModifyAction> Handle (CharacterEntity context)
		{
            if (context.ActiveTask != null)
            {
            	yield return new StopTaskAction(context.ActiveTask);
            }

			R.game.regime.NetLog("{0} started task {1} on {2}.",context.Description.name, task.task.name, task.TaskHolder == null ? "(null)" : task.TaskHolder.caption);
			
            context.ActiveTask = task;
            context.ActiveTask.ProcessQTEs(context);

			// A pending decision suppresses the pre-action, and the start below is still
			// attempted.
			if (context.Instance.MakingDecision == null)
			    yield return task.task.preAction;

			if (context.ActiveTask != null) //need to be checked because ActiveTask could have been canceled
				context.ActiveTask.Start (context);
			
			R.game.progress.OnTaskChanged(task);
			
			
		}
	}
}
