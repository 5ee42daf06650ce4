/*
 * Each state's kind is set per animator state as serialized data, while its behaviour comes from a
 * CharStateConfig given through Init. Until Init supplies a non-null config, every Can property is
 * false and Tasks and both action arrays are null. OnStateEnter looks for the Character among the
 * animator's parents and does nothing if none is found.
 */
using System.Collections.Generic;
using Balance;
using UnityEngine;

/// <summary>
/// Animator state of a character; entering it makes it the character's current state, whose
/// config decides what the character may do there.
/// </summary>
public class CharacterState : StateMachineBehaviour
{
    public enum StateType
    {
        Idle,
        Busy,
        Dead,
        Anabiosis,
        Carried,
        Disappear
    }

    [SerializeField]
    private StateType state;

    public StateType State
    {
        get { return state; }
    }

    /// <summary>
    /// Returns the enum name, for example "Dead" for StateType.Dead.
    /// </summary>
    public string StateName
    {
        get { return state.ToString(); }
    }

    public CharStateConfig Config { get; private set; }

    public bool CanSelect
    {
        get { return Config != null && Config.CanSelect; }
    }

    public bool CanControl
    {
        get { return Config != null && Config.CanControl; }
    }

    public bool CanMove
    {
        get { return Config != null && Config.CanMove; }
    }

    public List<Task> Tasks
    {
        get { return Config != null ? Config.Tasks : null; }
    }

    public ICharacterModifyAction[] OnEnterActions
    {
        get { return Config != null ? Config.OnStateEnterActions : null; }
    }

    public ICharacterModifyAction[] OnExitActions
    {
        get { return Config != null ? Config.OnStateExitActions : null; }
    }

    public void Init(CharStateConfig config)
    {
        Config = config;
    }

    /// <summary>
    /// Overrides must call this base, or the state never becomes the character's current one.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var character = animator.GetComponentInParent<Character>();
        if (character != null)
            character.SetCharacterState(this);
    }
}
