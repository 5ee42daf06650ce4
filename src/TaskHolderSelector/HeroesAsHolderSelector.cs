/*
 * Builds a character pool and narrows it with the configured character selector. With
 * concreteCharacters, the pool is the CharacterEntity items of the input. Otherwise the input is
 * ignored, and the pool is the squad's Characters when includeAnomalies is set, or its Heroes.
 * Selected characters that implement ITaskHolder are returned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Balance;

namespace TaskHolderSelector
{
    public class HeroesAsHolderSelector : ITaskHolderSelector
    {
        [SerializeField]
        private bool concreteCharacters;

        [SerializeField]
        [FullInspector.InspectorHideIf("concreteCharacters")]
        private bool includeAnomalies;

        [SerializeField]
        private ICharacterSelector selector;
        
        public IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders)
        {
            var chars = concreteCharacters ?
                taskHolders.OfType<CharacterEntity>() :
                includeAnomalies ? R.game.world.squad.Characters : R.game.world.squad.Heroes;

            return selector.GetCharacters(chars).OfType<ITaskHolder>();
        }
    }
}
