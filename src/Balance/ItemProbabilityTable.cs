/*
 * Holds item probability tables with one cached BudgetObjectGenerator per table in a static
 * dictionary that ResetBudgets clears. It also sets amounts for drawn items and selects entries
 * whose probability is above a threshold.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Balance
{
	public class ItemProbabilityTable : ProbabilityTable<ItemInstance>
	{
		public ItemProbabilityTable()
		{
		}

		private static Dictionary<ItemProbabilityTable, BudgetObjectGenerator<ItemInstance>> budgets = new Dictionary<ItemProbabilityTable, BudgetObjectGenerator<ItemInstance>>();

		public static void ResetBudgets()
		{
			budgets.Clear();
		}

		public BudgetObjectGenerator<ItemInstance> GetBudget(System.Random rand = null)
		{
			BudgetObjectGenerator<ItemInstance> budgetObjectGenerator;
			// rand is used only when the generator is first made; later calls return the cached
			// one and ignore it.
			if (!budgets.TryGetValue(this, out budgetObjectGenerator))
			{
				budgetObjectGenerator = new BudgetObjectGenerator<ItemInstance>(this, rand);
				budgets.Add(this, budgetObjectGenerator);
			}
			return budgetObjectGenerator;
		}
	}

	public class ItemProbability : ObjectProbability<ItemInstance>
	{
		[SerializeField]
		public int maxAmount = 1;

		public override int MaxAmount
		{
			get
			{
				return this.maxAmount;
			}
		}

		public override int Randomize(System.Random rand, int remainAmount)
		{
			int num = 0;
			if (remainAmount > 0)
			{
				// Draws from 1 to min(maxAmount, remainAmount). For example, maxAmount 3 with 2
				// remaining gives 1 or 2.
				num = rand.Next(1, Mathf.Clamp(maxAmount, 0, remainAmount) + 1);
			}
			obj.Amount = num;
			return num;
		}

		public override int Specify()
		{
			int num = maxAmount;
			this.obj.Amount = num;
			return num;
		}
	}

	public class ItemProbabilitySelector : ProbabilitySelector<ItemInstance>
	{
		[SerializeField]
		private int probability;

		public override bool ShouldSelect(ObjectProbability<ItemInstance> probability)
		{
			// Strictly greater, so an entry equal to the threshold is not selected.
			return probability.GetProbability() > this.probability;
		}
	}
}
