/*
 * Ignores the input and returns the current zone's entrances cast with as, so any entrance that is
 * not an ITaskHolder becomes null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TaskHolderSelector
{
    public class CurrentZoneEntrances : ITaskHolderSelector
    {
        public IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders)
        {
            return R.game.world.CurrentZone.Entrances.Select(b => 
            {
                return b as ITaskHolder;
            });
        }
    }
}
