/*
 * Balance asset holding a plain array of tasks, with no logic.
 */
using UnityEngine;

namespace Balance
{
	public class TaskList : BalanceObject<TaskList>
	{
		public Task[] tasks;
	}
}
