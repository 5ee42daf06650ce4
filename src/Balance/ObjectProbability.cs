using System;

namespace Balance
{
    /// <summary>
    /// One entry of a ProbabilityTable: the object and its weight in a draw. A draw takes 1 of it
    /// unless a subclass takes an amount (ItemProbability).
    /// </summary>
    [Serializable]
    public class ObjectProbability<T>
    {
        public T obj;

        public float probability = 1f;

        public virtual int MaxAmount
        {
            get { return 1; }
        }

        public virtual float GetProbability()
        {
            return this.probability;
        }

        /// <summary>
        /// Takes a random amount of the object, at most remainAmount; returns the amount taken.
        /// </summary>
        public virtual int Randomize(Random rand, int remainAmount)
        {
            return remainAmount > 0 ? 1 : 0;
        }

        /// <summary>
        /// Takes the full amount, without randomness; returns it.
        /// </summary>
        public virtual int Specify()
        {
            return this.MaxAmount;
        }
    }
}
