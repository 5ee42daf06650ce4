/*
 * Passes only when the character has an active task and that task's holder survives the configured
 * selector; no active task or no selector yields false.
 */
using UnityEngine;
using UniLinq;

namespace Balance
{
    public class ActiveTaskHolderCondition : ITriggerCondition
    {
        [SerializeField]
        private ITaskHolderSelector selector;

        public override bool CanTrigger(CharacterEntity character)
        {
            if (character.ActiveTask == null || selector == null)
            {
                return false;
            }

            // The one holder is wrapped in a one-item sequence so the sequence-based selector can
            // filter it.
            return selector.GetTaskHolders(Enumerable.Repeat<ITaskHolder>(character.ActiveTask.TaskHolder, 1)).Any();
        }
    }
}
