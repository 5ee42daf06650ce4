/*
 * Adds the configured tasks to a character's task list, or removes them from it, and then rebuilds
 * the character's locator from that list. Adding skips tasks that are already present, so repeated
 * calls create no duplicates. Removing takes out only the first instance of each task.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace Balance
{
    [InspectorDropdownName("PhantomTasksAction")]
    public class PhantomTasksAction : ICharacterModifyAction
    {
        [SerializeField]
        private Task[] phantomTasks;

        [SerializeField]
        private bool remove;
        
        public PhantomTasksAction()
        {
        }

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
        {
            foreach(var t in this.phantomTasks)
            {
                if (this.remove)
                {
                    int index = context.Tasks.FindIndex(instance => instance.task == t);
                    if (index != -1)
                    {
                        context.Tasks.RemoveAt(index);
                    }
                    
                    continue;
                }

                if (context.Tasks.All(instance => instance.task != t))
                {
                    context.Tasks.Add(new TaskInstance(t, context));
                }
            }

            // The locator is rebuilt once after all changes, even when nothing changed.
            context.Locator.RebuildTasks(context.Tasks);
            yield break;
        }
    }
}
