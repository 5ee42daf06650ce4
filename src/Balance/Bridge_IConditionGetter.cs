/*
 * On every check, builds a fresh condition instance from the game environment and reports whether
 * that instance is met.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Balance
{
    public class Bridge_IConditionGetter : ITriggerCondition
    {
        public IConditionGetter condition;
        public override bool CanTrigger(CharacterEntity character)
        {
            ConditionInstance conditionInstance = condition.Create(R.game.env);
            return conditionInstance.IsMet;
        }
    }
}
