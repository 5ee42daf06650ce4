/*
 * Sets up the character's anomaly lights: the room to fill, a light count that grows as anabiosis
 * fuel runs out, the delay and the point light.
 */
using Balance;
using UnityEngine;
using System.Collections.Generic;

public class ChangeAnomalyLights : ICharacterModifyAction
{
    public int baseCount;
    public int comaProgressMaxCount;
    public float delay;
    public bool fillCharatersCurrentRoom;

    public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
    {
        var alights = context.Instance.ALights;

        alights.SetRoom(fillCharatersCurrentRoom ? context.room.Shape : null);
        // Progress is 1 minus the normalized fuel, and 1 when there is no anabiosis entity. With
        // baseCount 2, a max of 4 and fuel 0.25, the count is 2 + (int)(0.75 * 4) = 5.
        float comaProgress = 1 - (context.AnabiosisEntity == null ? 0 : context.AnabiosisEntity.NormalizeFuel);
        alights.SetCount(baseCount + (int)(comaProgress * comaProgressMaxCount));
        alights.SetDelay(delay);
        // The point light depends only on baseCount, not on the computed count.
        if (baseCount > 0)
            alights.ChangePointLight(true);
        else
            alights.ChangePointLight(false);

        yield break;
    }
}
