/*
 * Applies filters in array order, feeding each the previous result and starting from the input. An
 * empty array returns the input unchanged, the same chaining as Complex.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaskHolderSelector
{
    public class TaskHolderFilter : ITaskHolderSelector
    {
        [SerializeField]
        private ITaskHolderSelector[] filters;

        public IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders)
        {
            var result = taskHolders;
            foreach (var filter in filters)
            {
                result = filter.GetTaskHolders(result);
            }

            return result;
        }
    }
}
