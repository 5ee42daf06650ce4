/*
 * Compares the character's Warmth stat with the environment temperature: with temperatureDecrease
 * set, it passes while the character is warmer than its surroundings, otherwise while it is not
 * (equal counts as not warmer).
 */
using UnityEngine;
using UniLinq;
using FullInspector;

namespace Balance
{
    public class CoolingRateTrigger : ITriggerCondition
    {
        [SerializeField]
        private bool temperatureDecrease;

        public override bool CanTrigger(CharacterEntity character)
        {
            double temperature = character.EnvironmentTemperature;
            double warmth = character.stats[StatType.Warmth].value;
            return (warmth > temperature) == temperatureDecrease;
        }
    }
}
