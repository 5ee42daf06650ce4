/*
 * Story action that adds a new TaskInstance of task to every holder the selector picks from all
 * props, optionally clearing their tasks first.
 */
using Balance;
using System.Linq;
using UnityEngine;

public class StoryEventAddTaskAction : IStoryEventAction
{
	[SerializeField]
	private ITaskHolderSelector selector;

	[SerializeField]
	private Balance.Task task;

	[SerializeField]
	private bool replaceCurrentTask;

	public override void Apply(IGameSessionEnvironment env)
	{
		var holders = selector.GetTaskHolders(env.world.AllPropsAsHolders);
		// With no holders, the base anomaly change is skipped too; the selection is enumerated
		// here and again in the loop.
		if (holders.Count() == 0)
		{
			return;
		}
		base.Apply(env);

		foreach (var t in holders)
		{
			if (replaceCurrentTask)
			{
				// With replaceCurrentTask set, each holder ends up with only the new task.
				t.Tasks.Clear();
			}
			t.Tasks.Add(new TaskInstance(task, t));
			// A holder already in the scene shows the added task on its locator.
			if (t.Locator != null)
			{
				t.Locator.RebuildTasks(t.Tasks);
			}
		}
	}
}
