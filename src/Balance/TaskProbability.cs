/*
 * Weighted task entry with an optional selector. Without a selector, IsMet passes; otherwise it
 * defers to the selector, passing itself as the entry.
 */
using UnityEngine;
using Balance;
using System.Collections.Generic;

namespace Balance
{
	public class TaskProbability : ObjectProbability<Task>
	{
		[SerializeField]
		private ITaskDropProbabilitySelector customSelector;

		public bool IsMet(ITaskHolder context, List<Task> dropped)
		{
			if (customSelector == null)
				return true;

			return customSelector.IsMet(this, context, dropped);
		}
	}
}
