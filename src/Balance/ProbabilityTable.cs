using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Balance
{
    /// <summary>
    /// Weighted entries to draw objects from (see ObjectGenerator and BudgetObjectGenerator).
    /// </summary>
    [Serializable]
    public class ProbabilityTable<T>
    {
        [SerializeField]
        protected List<ObjectProbability<T>> probabilities = new List<ObjectProbability<T>>();

        [SerializeField]
        protected ProbabilitySelector<T> selector;

        /// <summary>
        /// The entries that take part in draws: all of them, or those the selector selects.
        /// </summary>
        public IEnumerable<ObjectProbability<T>> GetProbabilities()
        {
            return this.probabilities.Where(p => this.selector == null || this.selector.ShouldSelect(p));
        }
    }
}
