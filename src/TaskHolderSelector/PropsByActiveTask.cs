/*
 * Lazily yields input holders that have a locator, judged by the locator's active task. With any
 * set, every holder with an active task passes; otherwise that task must be in tasks. A holder
 * with no active task passes only when any is off and tasks is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TaskHolderSelector
{
    public class PropsByActiveTask : ITaskHolderSelector
    {
        [SerializeField]
        private bool        any;

        [SerializeField]
        [FullInspector.InspectorHideIf("any")]
        private Balance.Task[] tasks;

        public IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders)
        {
            foreach (var holder in taskHolders)
            {
                if (holder.Locator == null)
                    continue;

                bool suitable = false;
                if (holder.Locator.ActiveTask == null)
                    suitable = !any && tasks.Length == 0;
                else
                    suitable = any || tasks.Contains(holder.Locator.ActiveTask);

                if (suitable)
                    yield return holder;
            }
        }
    }
}
