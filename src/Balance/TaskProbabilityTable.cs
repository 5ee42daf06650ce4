/*
 * Probability table with two filters. Generation rules decide whether the table applies to a
 * holder at all. Drop selectors prune individual entries, using the holder and what has already
 * been dropped, before GetProbabilities returns them.
 */
using UnityEngine;
using Balance;
using System.Collections.Generic;
using Balance.TaskGeneration;
using UniLinq;

namespace Balance
{
	public class TaskProbabilityTable : ProbabilityTable<Task>
	{
		[SerializeField]
		private ITaskGenerationRule[] rules;

		[SerializeField]
		private ITaskDropProbabilitySelector[] dropSelectors;

		public int oneTimeCount { get; private set; }

		public IEnumerable<ObjectProbability<Task>> GetProbabilities(ITaskHolder holder, List<Task> dropped)
		{
            IEnumerable<ObjectProbability<Task>> probabilities = GetProbabilities();

			// A null or empty dropSelectors array skips this filter. Otherwise every selector must
			// pass each entry.
			if (dropSelectors != null && dropSelectors.Length > 0)
			{
				probabilities = probabilities.Where(ip =>
				{
					for (int i = 0; i < dropSelectors.Length; i++)
					{
						if (!dropSelectors[i].IsMet(ip, holder, dropped))
						{
							return false;
						}
					}

					return true;
				}
			);
			}

			// Also applies each entry's own selector. The cast expects every entry to be a
			// TaskProbability.
			return probabilities.FindAll(x => ((TaskProbability) x).IsMet(holder, dropped));
		}

		public  bool IsMet(ITaskHolder context)
		{
			// An empty rules array makes the table apply to every holder.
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
}
