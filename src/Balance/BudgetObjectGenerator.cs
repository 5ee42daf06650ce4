using System;
using System.Collections.Generic;
using System.Linq;

namespace Balance
{
    /// <summary>
    /// Draws objects one at a time from a table whose entries each give at most their MaxAmount
    /// in total, so the table runs dry; then GenerateItem returns nothing.
    /// </summary>
    public class BudgetObjectGenerator<T>
    {
        readonly Dictionary<ObjectProbability<T>, int> remains = new Dictionary<ObjectProbability<T>, int>();
        readonly Random rand;

        public BudgetObjectGenerator(ProbabilityTable<T> table, Random rand = null)
        {
            foreach (var probability in table.GetProbabilities().Where(p => p.GetProbability() > 0f))
            {
                this.remains[probability] = probability.MaxAmount;
            }
            this.rand = rand ?? new Random();
        }

        public T GenerateItem()
        {
            var available = this.remains.Where(r => r.Value > 0).Select(r => r.Key).ToList();
            if (available.Count == 0)
            {
                return default(T);
            }
            var probability = ObjectGenerator<T>.Choose(available, this.rand);
            this.remains[probability] -= Math.Max(1, probability.Randomize(this.rand, this.remains[probability]));
            return probability.obj;
        }
    }
}
