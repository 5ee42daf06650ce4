/*
 * Yields no holders whatever the input. Because it is an iterator, the error is logged only when
 * the result is enumerated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaskHolderSelector
{
    public class FurnitureTags : ITaskHolderSelector
    {
        [SerializeField]
        private FurnitureTag[] tags;

        public IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders)
        {
            LogModule<LogModuleConfigs.Global>.e("Not implemented FurnitureTags");
            yield break;
        }
    }
}
