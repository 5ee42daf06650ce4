/*
 * Starts the first matching task on the props that the selector picks, by clicking that task's
 * button for the context as a hero. Every selected holder's locator is rebuilt first so its
 * buttons are current. If no button carries one of the listed tasks, an error is logged and
 * nothing starts.
 */
using System.Collections.Generic;
using System.Linq;
using FullInspector;
using UnityEngine;

namespace Balance
{
	public class StartTask : ICharacterModifyAction
	{
        [InspectorComment(FullInspector.CommentType.Warning,"Warning! May affect performance because of TaskLocator rebuilding.")]
		public Task[] tasks;

		public ITaskHolderSelector selector;

		#region ICharacterModifyAction implementation

		public IEnumerable<ICharacterModifyAction> Handle (CharacterEntity context)
		{
			var holders = selector.GetTaskHolders (R.game.env.world.AllPropsAsHolders);

			holders.ForEach (h => h.Locator.RebuildTasks ());

			var suitableTasks = holders.SelectMany (h => h.Locator.TaskButtons.Where (b => tasks.Contains (b.CurrentTask.task)));

			if (!suitableTasks.Any ()) {
				LogModule<LogModuleConfigs.Global>.e ("Can't start task: no suitable tasks found.");
				yield break;
			}

			// The cast gives null when the context's instance is not a Hero.
			suitableTasks.First ().Click (context.Instance as Hero);
		}

		#endregion
	}
}
