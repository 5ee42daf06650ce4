/*
 * Lazily yields the input holders whose room tag is in the tags array, in order. An empty array
 * yields nothing.
 */
using System.Collections.Generic;
using System.Linq;

namespace TaskHolderSelector
{
    using UnityEngine;

    public class RoomTags : ITaskHolderSelector
    {
        [SerializeField]
        private RoomTag[] tags;

        public IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders)
        {
            foreach (var th in taskHolders)
                if (tags.Contains(th.room.Tag))
                    yield return th;
        }
    }
}
