/*
 * Changes a player statistic held by the SDK singleton: it reads the current integer, applies one
 * operation with the configured value and writes the result back. Nothing happens when there is no
 * SDK instance or when the world's easy-mode flag differs from changeIfEasyMode.
 */
using FullInspector;
using System.Collections.Generic;
using UnityEngine;

namespace Balance
{
    [InspectorDropdownName("ChangePlayerStat")]
    public class ChangePlayerStat : ICharacterModifyAction
    {
        private enum Operation { Plus, Minus, Multiple, Divide, Set }

        [SerializeField]
        private bool changeIfEasyMode;

        [SerializeField]
        private Operation operation;

        [SerializeField]
        private PlayerStatTag stat;

        [SerializeField]
        private int value;

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
        {
            // With changeIfEasyMode false, the change applies only outside easy mode.
            if (SDK.Instance == null || (changeIfEasyMode != R.game.world.isEasyMode)) yield break; 
            int current = SDK.Instance.GetStat(stat);
            switch (operation)
            {
                case Operation.Divide:
                    // Integer division truncates, so a current value of 7 divided by 2 stores 3.
                    current /= value; 
                    break;
                case Operation.Minus:
                    current -= value;
                    break;
                case Operation.Multiple:
                    current *= value;
                    break;
                case Operation.Plus:
                    current += value;
                    break;
                case Operation.Set:
                    current = value;
                    break;
            }
            SDK.Instance.SetStat(stat, current);
        }
    }
}
