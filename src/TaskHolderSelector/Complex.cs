/*
 * Chains selectors in array order, feeding each the previous output and starting from the input.
 * With an empty array, the input is returned as is.
 */
using System.Collections.Generic;

namespace TaskHolderSelector
{
    using UnityEngine;

    public class Complex : ITaskHolderSelector
    {
        [SerializeField]
        private ITaskHolderSelector[] selectors;

        public IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders)
        {
            var select = taskHolders;
            foreach (var selector in selectors) 
                select = selector.GetTaskHolders(select);

            return select;
        }
    }
}
