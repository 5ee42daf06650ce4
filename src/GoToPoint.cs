/*
 * Sends the scene's character move controller to the configured points after a delay; the flag is
 * passed on as selectedCharacter. With no points it does nothing.
 */
using Balance;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

public class GoToPoint : ICharacterModifyAction
{
    [SerializeField]
    private bool selectedCharacter;

    [SerializeField]
    private float delay;

    [SerializeField]
    private Vector3[] points;

    public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
    {
        if (points == null || points.Count() == 0)
            yield break;
        SceneObj<CharacterMoveController>.SceneInstance.SetDestinationWithDelay(points, delay, selectedCharacter);
    }
}
