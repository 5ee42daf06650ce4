/*
 * Keeps the StatePropEntity holders whose current state name is listed in states. FindAll does the
 * filtering, and other holder types are dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

namespace TaskHolderSelector
{
    public class StatePropSelector : ITaskHolderSelector
    {
        [SerializeField]
        private string[] states;

        public IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders)
        {
            return taskHolders.FindAll(holder => holder is StatePropEntity &&
                states.Contains((holder as StatePropEntity).CurrentState.Name));
        }
    }
}
