/*
 * Pass-through selector that yields every input holder unchanged and in order, as the caller
 * enumerates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaskHolderSelector
{
    public class AllTaskHolders : ITaskHolderSelector
    {
        public IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders)
        {
            foreach (var th in taskHolders)
                yield return th;
        }
    }
}
