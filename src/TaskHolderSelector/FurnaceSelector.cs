/*
 * Keeps only the input holders that are FurnaceEntity instances, lazily and in input order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TaskHolderSelector
{
    public class FurnaceSelector : ITaskHolderSelector
    {
        public IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders)
        {
            return taskHolders.Where(h => h is FurnaceEntity);
        }
    }
}
