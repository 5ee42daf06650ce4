/*
 * Filters that decide whether a weighted task entry may still be drawn, given the task holder and
 * the tasks already dropped. Complex and TaskRules pass only if every element of their arrays
 * passes, and they stop at the first failure, so filters can be nested. The count filters compare
 * dropped entries by equality against a configured limit. The others look at the holder's room,
 * building and base story.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Balance.TaskGeneration;
using UniLinq;

namespace Balance.TaskDropProbabilitySelector
{
	/// <summary>
	/// An empty selectors array passes every entry.
	/// </summary>
	public class Complex : ITaskDropProbabilitySelector
	{
		[SerializeField]
		private ITaskDropProbabilitySelector[] selectors;

		public bool IsMet(ObjectProbability<Task> p, ITaskHolder context, List<Task> dropped)
		{
			for (int i = 0; i < selectors.Length; i++)
			{
				if (!selectors[i].IsMet(p, context, dropped))
				{
					return false;
				}
			}

			return true;
		}
	}

	public class UniqueTask : ITaskDropProbabilitySelector
	{
		public bool IsMet(ObjectProbability<Task> p, ITaskHolder context, List<Task> dropped)
		{
			// Passes only while the candidate's task is absent from the dropped list. This is the
			// same as CountTaskFromProbability with maxCount 1.
			return dropped.FindAll(x => x == p.obj).Count == 0;
		}
	}

	public class QuestTask : ITaskDropProbabilitySelector
	{
		[SerializeField]
		private StoryQuest quest;

		public bool IsMet(ObjectProbability<Task> p, ITaskHolder context, List<Task> dropped)
		{
			var story = context.room.Building.ArcticBase.Story;
			// Passes once the base story holds an entry for the configured quest. It ignores the
			// candidate entry and the dropped list.
			var isQuestAdded = story.Quests.FirstOrDefault(x => x.quest == quest) != null;

			return isQuestAdded;
		}
	}

	public class TaskRules : ITaskDropProbabilitySelector
	{
		[SerializeField]
		private ITaskGenerationRule[] rules;

		public bool IsMet(ObjectProbability<Task> p, ITaskHolder context, List<Task> dropped)
		{
			for (int i = 0; i < rules.Length; i++)
			{
				if (!rules[i].IsMet(context))
				{
					return false;
				}
			}

			return true;
		}
	}

	public class CountTaskFromProbability : ITaskDropProbabilitySelector
	{
		[SerializeField]
		private int maxCount;

		public bool IsMet(ObjectProbability<Task> p, ITaskHolder context, List<Task> dropped)
		{
			// Counts drops of the candidate's own task. With maxCount 2 and that task dropped
			// twice, the check is 2 < 2, which fails, so a third copy is blocked. A maxCount of 0
			// blocks the task outright.
			return dropped.FindAll(x => x == p.obj).Count < maxCount;
		}
	}

	public class CountTaskInDrop : ITaskDropProbabilitySelector
	{
		[SerializeField]
		private int maxCount;

		[SerializeField]
		private Task task;

		public bool IsMet(ObjectProbability<Task> p, ITaskHolder context, List<Task> dropped)
		{
			// Counts the configured task, not the candidate, so drops of one task can block every
			// entry this filter guards.
			return dropped.FindAll(x => x == task).Count < maxCount;
		}
	}

	public class TotalTaskInDrop : ITaskDropProbabilitySelector
	{
		[SerializeField]
		private int maxCount;

		public bool IsMet(ObjectProbability<Task> p, ITaskHolder context, List<Task> dropped)
		{
			return dropped.Count < maxCount;
		}
	}

	public class RoomDistance : ITaskDropProbabilitySelector
	{
		[SerializeField]
		private float minDistanceFromCenter;

		[SerializeField]
		private float maxDistanceFromCenter;

		public bool IsMet(ObjectProbability<Task> p, ITaskHolder context, List<Task> dropped)
		{
			var building = context.room.Building;
			var arctic = context.room.Building.ArcticBase;
			// Uses the 2D distance from the base center to the integer center of the building's
			// border. Both bounds are inclusive: with min 5 and max 10, distances of 5 and 10 both
			// pass.
			var distance = Vector2.Distance(arctic.CenterPosition, building.Shape.border.CenterInt);

			return distance >= minDistanceFromCenter && distance <= maxDistanceFromCenter;
		}
	}
}
