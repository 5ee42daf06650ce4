/*
 * Character modify actions that run against a CharacterEntity. Each Handle is an iterator, so its
 * body runs only when the returned sequence is enumerated, and none of them yields a follow-up
 * action; they act only through side effects. Several actions need the character's active task and
 * that task's holder. When either is null they log an error and stop without acting.
 * FocusCameraOnCharacter has no such check.
 */
using System;
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace Balance
{
    /// <summary>
    /// Applies the configured task action to the holder of the character's current task once both
    /// guards pass.
    /// </summary>
    public class CurrentTaskHolderAction : ICharacterModifyAction
    {
        public ITaskAction action;

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
        {
            if (context.ActiveTask == null)
            {
                LogModule<LogModuleConfigs.Global>.e("Character has no active task");
                yield break;
            }

            if (context.ActiveTask.TaskHolder == null)
            {
                LogModule<LogModuleConfigs.Global>.e("Current task has no task holder");
                yield break;
            }

            action.Action(context.ActiveTask.TaskHolder);
        }
    }


    public class CharacterShowToolsWindow : ICharacterModifyAction
    {

        /// <summary>
        /// In multiplayer, this selects whose window opens. The window is shown only when this
        /// value equals whether the character is the local player.
        /// </summary>
        [SerializeField]
        bool forLocalPlayer;


        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
        {

            if (context.ActiveTask == null)
            {
                LogModule<LogModuleConfigs.Global>.e("Character has no active task");
                yield break;
            }

            if (context.ActiveTask.TaskHolder == null)
            {
                LogModule<LogModuleConfigs.Global>.e("Current task has no task holder");
                yield break;
            }

            // In single player the window opens whatever the flag is. In multiplayer,
            // forLocalPlayer true opens it only for the local character and false only for remote
            // ones.
            if(!R.game.IsMultiPlayer || forLocalPlayer == context.Instance.IsLocalPlayer)
                SceneObj<GamePanel>.SceneInstance.ShowToolsWindow(true, context.ActiveTask.TaskHolder, context);
        }
    }


    /// <summary>
    /// Adapts an ITaskAction to the character action interface. It has three target modes, checked
    /// in order: the active task's holder, the character itself, or every holder the selector picks
    /// from the world's props.
    /// </summary>
    public class Bridge_CharacterModifyAction_TaskAction : ICharacterModifyAction
    {
        [InspectorComment("This action will be applied for each task holder selected by selector")]
        public ITaskAction action;
        public bool applyToCurrentCharacterTaskTarget = true;
        [InspectorHideIf("applyToCurrentCharacterTaskTarget")]
        public bool applyToCurrentCharacter;
        [InspectorHideIf("HideSelector")]
        public ITaskHolderSelector selector;

        /// <summary>
        /// The selector is consulted only when both flags are false, so the inspector hides it in
        /// the other cases.
        /// </summary>
        bool HideSelector { get { return applyToCurrentCharacterTaskTarget || applyToCurrentCharacter; } }

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
        {
            if (applyToCurrentCharacterTaskTarget)
            {
                if (context.ActiveTask == null)
                {
                    LogModule<LogModuleConfigs.Global>.e("Character has no active task");
                    yield break;
                }

                if (context.ActiveTask.TaskHolder == null)
                {
                    LogModule<LogModuleConfigs.Global>.e("Current task has no task holder");
                    yield break;
                }
                
                action.Action(context.ActiveTask.TaskHolder);
            }
            else if (applyToCurrentCharacter)
            {
                action.Action(context);
            }
            else
            {
                // The selector filters all world props wrapped as task holders, and the action
                // then runs once for each holder returned.
                IEnumerable<ITaskHolder> holders = selector.GetTaskHolders(R.game.env.world.AllPropsAsHolders);

                holders.ForEach(h =>
                {
                    action.Action(h);
                });
            }
        }
    }


    public class FocusCameraOnCharacter : ICharacterModifyAction
    {

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
        {
            // The camera is centred as soon as the sequence is enumerated, and nothing further is
            // yielded.
            InputController.CenterCameraOnCharacter(context.Instance);
            yield break;
        }
    }
}
