/*
 * Keeps only the input holders that are DoorEntity instances, lazily and in input order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TaskHolderSelector
{
    public class DoorsSelector : ITaskHolderSelector
    {
        public IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders)
        {
            return taskHolders.Where(h => h is DoorEntity);
        }
    }
}
