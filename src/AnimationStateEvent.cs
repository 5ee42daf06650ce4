/*
 * Base for animator state behaviours: entering a state calls the subclass's required Action, while
 * each state update and the state exit reach OnUpdate and OnExit, which do nothing unless
 * overridden.
 */
using UnityEngine;

public abstract class AnimationStateEvent : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Action(animator);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnUpdate(animator, stateInfo);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnExit();
    }

    protected abstract void Action(Animator animator);

    protected virtual void OnUpdate(Animator animator, AnimatorStateInfo stateInfo)
    {
    }

    protected virtual void OnExit()
    {
    }
}
