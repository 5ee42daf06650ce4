/*
 * Picks a madness for a character and returns an AddEffect for it as the only follow-up action, or
 * returns nothing. With anyway set, it draws from the configured list, skipping madnesses the
 * character already has and weighting each by its config's probability. Before returning, it
 * removes madnesses that the chosen one restricts, and it removes one random existing madness if
 * the character is at its cap. Otherwise the madness manager makes the choice. Because Handle is
 * an iterator, none of this runs until the caller enumerates the result.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Balance
{
    public class AddMadness : ICharacterModifyAction
    {
        /// <summary>
        /// When true, the choice is limited to the madnesses array and the restriction and cap
        /// handling below apply; the inspector shows the array only in that case.
        /// </summary>
        [SerializeField]
        private bool anyway;

        [SerializeField]
        [FullInspector.InspectorShowIf("anyway")]
        private Madness[] madnesses;

        #region ICharacterModifyAction implementation

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
        {
            MadnessManagerConfig mm = R.game.regime.Config.Madnesses;

            Madness chosenMadness;

            if (this.anyway)
            {
                // select only madness which context doesn't have
                var configs = this.madnesses.Select(m => mm.AllMadnesses.Single(mc => mc.madness == m)).Where(m => !context.HasEffect(m.madness));

                // choose
                var chosenConfig = configs.RandomChoiceProbability(R.game.regime.GetLogicRandom(), m => m.GetProbability(context));
                
                // Null means nothing could be chosen, for example when the character already has
                // every listed madness; no effect is returned then.
                if (chosenConfig == null)
                {
                    yield break;
                }

                // delete context's restricted madness
                var restrictions = chosenConfig.restrictions.OfType<RestrictMadnessByOther>().SelectMany(r => r.list);
                
                foreach (var restriction in restrictions)
                {
                    context.HandleAction(new RemoveEffect(restriction));
                }

                // delete extra context's madnesses
                var heroMadnesses = context.Effects.Select(e => e.effect).OfType<Madness>();
                
                // The count is taken after the restriction removals above, so those removals free
                // slots first; at or above MaxMadnessCount one random held madness is removed,
                // e.g. a cap of 2 with 2 held leaves 1 before the add.
                if (heroMadnesses.Count() >= context.Description.MaxMadnessCount)
                {
                    context.HandleAction(new RemoveEffect(heroMadnesses.RandomChoice(R.game.regime.GetLogicRandom())));
                }

                chosenMadness = chosenConfig.madness;
            }
            else
            {
                // Without anyway the choice is delegated to the madness manager; a null result
                // adds nothing.
                chosenMadness = mm.ChooseRandomMadness(context);
            }

            if (chosenMadness != null)
            {
                yield return new AddEffect(chosenMadness);
            }
        }

        #endregion
    }
}
