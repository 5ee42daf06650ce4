using Balance;
using UnityEngine;

/// <summary>
/// Falling into anabiosis starts the critical-health countdown; leaving the state with health
/// back above zero revives the character. Moving between fallen states (being carried) does
/// neither.
/// </summary>
public class CharacterAnabiosisState : CharacterState
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var character = animator.GetComponentInParent<Character>();
        var wasFallen = character != null && character.IsInAnabiosis;
        base.OnStateEnter(animator, stateInfo, layerIndex);
        if (character == null || wasFallen)
            return;

        character.Entity.AnabiosisEntity = character.CreateAnabiosis();
        character.Anabiosis();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var character = animator.GetComponentInParent<Character>();
        if (character == null || character.Entity.stats[StatType.Health].value <= 0)
            return;

        character.Entity.AnabiosisEntity = null;
        character.Reanimate();
    }
}
