/*
 * Zone that hands lists of character-modify actions to the character itself: one list on entering,
 * one on each stay update, and one on leaving. The EffectZone base decides when each hook runs,
 * and this class only forwards the matching array.
 */
using FullInspector;
using UnityEngine;

namespace Balance
{
    public class CharacterModifyZone : EffectZone
    {
        [SerializeField]
        private ICharacterModifyAction[] onEnterActions;
        [SerializeField]
        private ICharacterModifyAction[] onExitActions;
        [SerializeField]
        private ICharacterModifyAction[] onStayActions;

        protected override void OnCharacterEnter(CharacterEntity character)
        {
            ProcessActions(onEnterActions, character);
        }
        protected override void OnCharacterUpdate(CharacterEntity character, double time)
        {
            ProcessActions(onStayActions, character);
        }
        protected override void OnCharacterExit(CharacterEntity character)
        {
            ProcessActions(onExitActions, character);
        }

        /// <summary>
        /// Actions run in array order; each array must be assigned, even if empty, because a null
        /// array throws on Length.
        /// </summary>
        private void ProcessActions(ICharacterModifyAction[] actions, CharacterEntity context)
        {
            for (int i = 0; i < actions.Length; i++)
            {
                context.HandleAction(actions[i]);
            }
        }
    }
}
