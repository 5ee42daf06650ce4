/*
 * Ignores the input and returns the current zone's blockers cast with as, so any blocker that is
 * not an ITaskHolder becomes null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TaskHolderSelector
{
    public class CurrentZoneBlockers : ITaskHolderSelector
    {
        public IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders)
        {
            return R.game.world.CurrentZone.Blockers.Select(b => 
            {
                return b as ITaskHolder;
            });
        }
    }
}
