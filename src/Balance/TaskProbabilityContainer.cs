/*
 * Pairs a probability table with a running list of tasks it has produced. Each GetTasks call
 * filters the table against that list, generates items using the table's oneTimeCount, and appends
 * the result, so later calls see earlier drops.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Balance
{
	public class TaskProbabilityContainer
	{
		[SerializeField]
		private TaskProbabilityTable table;
		[SerializeField]
		private List<Task> dropped = new List<Task>();

		private TaskProbabilityContainer() {}

		public TaskProbabilityContainer(TaskProbabilityTable table)
		{
			this.table = table;
		}

		public bool IsMet(ITaskHolder context)
		{
			return table.IsMet(context);
		}

		public List<Task> GetTasks(ITaskHolder holder)
		{
			var items = new ObjectGenerator<Task>(table.GetProbabilities(holder, dropped), table.oneTimeCount, false);
			var generatedList = items.GenerateItems();

			if (generatedList.Count > 0)
				dropped.AddRange(generatedList);

			return generatedList;
		}

		public string PrintInfo()
		{
			var result = string.Empty;
			// Each dropped task's name goes on its own line, indented by two tabs. An empty list
			// yields an empty string.
			foreach (var task in dropped)
				result += "\n\t\t" + task.name;

			return result;
		}
	}
}
