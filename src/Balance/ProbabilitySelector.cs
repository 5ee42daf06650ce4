using System;

namespace Balance
{
    /// <summary>
    /// Filter of a ProbabilityTable: only the entries it selects take part in draws.
    /// </summary>
    [Serializable]
    public abstract class ProbabilitySelector<T>
    {
        public abstract bool ShouldSelect(ObjectProbability<T> probability);
    }
}
