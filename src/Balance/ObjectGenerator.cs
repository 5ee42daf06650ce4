using System;
using System.Collections.Generic;
using System.Linq;

namespace Balance
{
    /// <summary>
    /// Draws objects from weighted entries, each entry at most once, until count amounts are taken
    /// or the entries run out. With randomCount the total is itself random, from 1 to count. Without rand it draws from
    /// the game's random, so the same seed gives the same draws.
    /// </summary>
    public class ObjectGenerator<T>
    {
        readonly List<ObjectProbability<T>> probabilities;
        readonly int count;
        readonly bool randomCount;
        readonly Random rand;

        public ObjectGenerator(IEnumerable<ObjectProbability<T>> probabilities, int count, bool randomCount = true, Random rand = null)
        {
            this.probabilities = probabilities.Where(p => p.GetProbability() > 0f).ToList();
            this.count = count;
            this.randomCount = randomCount;
            this.rand = rand ?? R.game.random;
        }

        public ObjectGenerator(ProbabilityTable<T> table, int count, bool randomCount = true, Random rand = null)
            : this(table.GetProbabilities(), count, randomCount, rand)
        {
        }

        public List<T> GenerateItems()
        {
            var result = new List<T>();
            if (this.count <= 0)
            {
                return result;
            }
            var candidates = new List<ObjectProbability<T>>(this.probabilities);
            var remain = this.randomCount ? this.rand.Next(1, this.count + 1) : this.count;
            while (remain > 0 && candidates.Count > 0)
            {
                var probability = Choose(candidates, this.rand);
                candidates.Remove(probability);
                var amount = probability.Randomize(this.rand, remain);
                if (amount <= 0)
                {
                    break;
                }
                remain -= amount;
                result.Add(probability.obj);
            }
            return result;
        }

        /// <summary>
        /// One entry, drawn by weight; entries must have positive weights.
        /// </summary>
        internal static ObjectProbability<T> Choose(IList<ObjectProbability<T>> probabilities, Random rand)
        {
            var total = probabilities.Sum(p => p.GetProbability());
            var roll = rand.NextDouble() * total;
            foreach (var probability in probabilities)
            {
                roll -= probability.GetProbability();
                if (roll < 0)
                {
                    return probability;
                }
            }
            return probabilities[probabilities.Count - 1];
        }
    }
}
