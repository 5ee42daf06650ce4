/*
 * Entering this state first registers it through the base as the character's current state, then
 * calls Die on that character.
 */
using UnityEngine;

public class CharacterDeadState : CharacterState
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        var character = animator.GetComponentInParent<Character>();
        if (character != null)
            character.Die();
    }
}
