/*
 * Passes when the serialized achievement condition reports completion against the SDK singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using Balance;

public class AchCondition : ITriggerCondition
{
    [SerializeField]
    private Achievement.IAchCondition condition;

    public override bool CanTrigger(CharacterEntity character)
    {
        return condition.IsCompleted(SDK.Instance);
    }
}
