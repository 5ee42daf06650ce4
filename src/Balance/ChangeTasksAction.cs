/*
 * Task action that adds, removes, replaces, enables or disables the configured tasks in a holder's
 * task list, then asks the holder's locator to rebuild from that list. For a StatePropEntity the
 * list is the current state's, or the named state's when customState is set. Any other holder uses
 * its single list. Tasks are matched to instances by their Task asset.
 */
using System.Collections.Generic;
using FullInspector;
using UniLinq;
using UnityEngine;

namespace Balance {
	public class ChangeTasksAction : ITaskAction  {
		[SerializeField]
		private Task[] tasks;

		[SerializeField]
		private ChangeType changeType;

		[SerializeField]
		private bool customState;

		[InspectorShowIf("customState")]
		[SerializeField]
		private string stateName;

		private enum ChangeType {
			Add,
			Remove,
			Replace,
			Enable,
			Disable
		}
		
		public void Action(ITaskHolder taskHolder) {
			var statePropEntity = taskHolder as StatePropEntity;
			List<TaskInstance> tasks;
			if (statePropEntity != null) {
				if (customState) {
					tasks = statePropEntity.States.Find(state => state.Name == stateName).TaskInstances;
				} else {
					tasks = statePropEntity.CurrentState.TaskInstances;
				}
			} else {
				if (customState) {
					LogModule<LogModuleConfigs.Global>.e("Option customState in ChangeTasksAction available only for StatePropEntity! {0} uses single task list.", taskHolder.name);
				}
				tasks = taskHolder.Tasks;
			}
			// Replace empties the list first, then adds every configured task back like Add.
			if (changeType == ChangeType.Replace) {
				tasks.Clear();
			}
			var isListWasChanged = false;
			foreach (var task in this.tasks) {
				var _task = task;
				// Matching by asset means Add never duplicates a task already listed. A task
				// missing from the list sets isListWasChanged for every change type, even Remove
				// or Disable, which add nothing.
				var changeTask = tasks.Find(instance => instance.task == _task);
				isListWasChanged = isListWasChanged || changeTask == null;
				if (changeTask != null) {
					switch (changeType) {
						case ChangeType.Remove:
							tasks.Remove(changeTask);
							break;
						case ChangeType.Disable:
							changeTask.enabled = false;
							break;
						case ChangeType.Enable:
							changeTask.enabled = true;
							break;
					}
				} else {
					if (changeType == ChangeType.Add || changeType == ChangeType.Enable || changeType == ChangeType.Replace) {
						tasks.Add(new TaskInstance(task, taskHolder));
					}
				}
			}
			
			// A rebuild is skipped while any task is in progress, and happens only for Remove,
			// Enable, Replace, or an Add that inserted something.
			var isListNotInProgress = tasks.All(t => t.IsInProgress == false);
			isListNotInProgress = isListNotInProgress && (changeType == ChangeType.Remove || isListWasChanged && changeType == ChangeType.Add || changeType == ChangeType.Enable || changeType == ChangeType.Replace); 
			if (isListNotInProgress) {
				// When a non-current custom state is edited, its list changes but the locator is
				// not rebuilt, because the locator shows the current state.
				if (statePropEntity == null || !customState || statePropEntity.CurrentState.Name == stateName) {
					taskHolder.Locator.RebuildTasks(tasks);
				}
			}
		}
	}
}
