/*
 * Picks task holders from all props in the world, keeps only StatePropEntity ones, and has the
 * table create a pair for each in the direction leftToRight sets.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;
using FullInspector;

namespace Balance
{
    [InspectorDropdownName("ChangePropsModel")]
    public class ChangePropsModel : ICharacterModifyAction
    {
        [SerializeField] private ITaskHolderSelector selector;
        [SerializeField] private PropsAndStatesTable table;
        [SerializeField] private bool leftToRight;

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
        { 
            // OfType silently drops holders of any other type.
            List<StatePropEntity> holders = selector.GetTaskHolders(R.game.world.AllPropsAsHolders).OfType<StatePropEntity>().ToList();
            foreach (StatePropEntity holder in holders)
            {
                table.CreatePair(holder, leftToRight);
            }

            yield break;
        }
    } 
}
