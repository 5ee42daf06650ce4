/*
 * Lazily keeps the holders whose room's building shape zone equals the current zone's shape.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TaskHolderSelector
{
    public class CurrentZoneTaskHolders : ITaskHolderSelector
    {
        public IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders)
        {
            return taskHolders.Where(th => th.room.Building.Shape.zone == R.game.world.CurrentZone.Shape);
        }
    }
}
