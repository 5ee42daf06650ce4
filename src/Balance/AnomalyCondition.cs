/*
 * Matches heroes when isAnomaly is false and non-heroes when it is true, using the description's
 * hero flag.
 */
using UnityEngine;
using UniLinq;
namespace Balance
{
    public class AnomalyCondition : ITriggerCondition
    {
        [SerializeField]
        private bool isAnomaly;
        public override bool CanTrigger(CharacterEntity character)
        {
            return character.Description.IsHero != isAnomaly;
        }
    }
}
