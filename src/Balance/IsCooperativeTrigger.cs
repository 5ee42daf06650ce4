/*
 * Passes when the cooperative flag matches whether the current game regime is MultiPlayer.
 */
using UnityEngine;
using UniLinq;
using FullInspector;

namespace Balance
{
    public class IsCooperativeTrigger : ITriggerCondition
    {
        [SerializeField]
        private bool cooperative;

        public override bool CanTrigger(CharacterEntity character)
        {
            return cooperative == (R.game.regime is MultiPlayer);
        }
    }
}
