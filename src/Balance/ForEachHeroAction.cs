/*
 * Applies one configured action to each squad hero that the selector picks, calling HandleAction
 * on each hero directly instead of returning the action, and skips the context itself unless
 * exceptSelf is false.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace Balance
{
    [InspectorDropdownName("ForEachHeroAction")]
    public class ForEachHeroAction : ICharacterModifyAction
    {
        [SerializeField]
        private ICharacterModifyAction action;

        [SerializeField]
        private ICharacterSelector selector;

        [SerializeField]
        private bool exceptSelf = true;

        #region ICharacterModifyAction implementation

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
        {
            IEnumerable<CharacterEntity> heroes = this.selector.GetCharacters(R.game.world.squad.Heroes);
            foreach (CharacterEntity hero in heroes)
            {
                if (this.exceptSelf && hero == context)
                {
                    continue;
                }

                // The same action instance is handled once for every selected hero.
                hero.HandleAction(this.action);
            }
            yield break;
        }

        #endregion
	}
}
