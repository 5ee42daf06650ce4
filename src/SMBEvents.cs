/*
 * Exposes each StateMachineBehaviour callback as a C# event, so other components can react to
 * Animator state changes by subscribing. Unity calls these overrides on the behaviour instance
 * attached to a controller state or state machine. Each override forwards its arguments unchanged
 * to its event and does nothing when there are no subscribers. AnimationPlayer finds this
 * behaviour with Animator.GetBehaviour and listens to OnStateExitEvent.
 */
using UnityEngine;

public class SMBEvents : StateMachineBehaviour {

    /// <summary>
    /// The seven delegate types use only two signatures; separate types give each event its own
    /// subscriber type.
    /// </summary>
    public delegate void OnStateEnterDelegate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
    public delegate void OnStateExitDelegate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
    public delegate void OnStateIKDelegate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
    /// <summary>
    /// State-machine callbacks pass the path hash of the sub-state machine instead of state info
    /// and a layer index.
    /// </summary>
    public delegate void OnStateMachineEnterDelegate(Animator animator, int stateMachinePathHash);
    public delegate void OnStateMachineExitDelegate(Animator animator, int stateMachinePathHash);
    public delegate void OnStateMoveDelegate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
    public delegate void OnStateUpdateDelegate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);

    public event OnStateEnterDelegate   OnStateEnterEvent;
    public event OnStateExitDelegate    OnStateExitEvent;
    public event OnStateIKDelegate      OnStateIKEvent;
    public event OnStateMachineEnterDelegate    OnStateMachineEnterEvent;
    public event OnStateMachineExitDelegate     OnStateMachineExitEvent;
    public event OnStateMoveDelegate            OnStateMoveEvent;
    public event OnStateUpdateDelegate          OnStateUpdateEvent;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // The null check skips the call when no handler is subscribed, because invoking a null
        // delegate throws NullReferenceException.
        if (this.OnStateEnterEvent != null)
            this.OnStateEnterEvent(animator, stateInfo, layerIndex);
    }

    /// <summary>
    /// Fires when the state this behaviour sits on is left; on a layer's state machine it fires for
    /// every state in it, so subscribers filter by hash.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (this.OnStateExitEvent != null)
            this.OnStateExitEvent(animator, stateInfo, layerIndex);
    }

    /// <summary>
    /// Unity calls this only for layers with IK Pass enabled.
    /// </summary>
    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (this.OnStateIKEvent != null)
            this.OnStateIKEvent(animator, stateInfo, layerIndex);
    }

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
        if (this.OnStateMachineEnterEvent != null)
            this.OnStateMachineEnterEvent(animator, stateMachinePathHash);
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
        if (this.OnStateMachineExitEvent != null)
            this.OnStateMachineExitEvent(animator, stateMachinePathHash);
    }

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (this.OnStateMoveEvent != null)
            this.OnStateMoveEvent(animator, stateInfo, layerIndex);
    }

    /// <summary>
    /// Called on each frame between the state's enter and exit callbacks, so subscribers here run
    /// per frame.
    /// </summary>
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (this.OnStateUpdateEvent != null)
            this.OnStateUpdateEvent(animator, stateInfo, layerIndex);
    }
}
