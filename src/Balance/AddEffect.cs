/*
 * Handle is an iterator, so nothing happens until the caller enumerates it. Each action it yields
 * is handed back before the code after that yield runs, so the effect is recorded only after any
 * earlier copies' removals and the pre action have been yielded.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Balance
{
    /// <summary>
    /// Puts an effect on the character when CanAddEffect allows it. An effect that can't stack
    /// replaces the same effect already there.
    /// </summary>
    public class AddEffect : ICharacterModifyAction
    {
        [SerializeField]
        private Effect effect;

        public AddEffect()
        {
        }

        public AddEffect(Effect effect)
        {
            this.effect = effect;
        }

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
        {
            if (!context.CanAddEffect(this.effect))
            {
                yield break;
            }

            if (!this.effect.CanStack)
            {
                // ToList copies the matches first, so the loop does not walk Effects itself while
                // the removal actions it yields are being handled.
                foreach (var old in context.Effects.Where(e => e.effect == this.effect).ToList())
                {
                    yield return new RemoveEffectInstance(old);
                }
            }

            yield return this.effect.preAction;

            context.Effects.Add(new EffectInstance(this.effect));
            int times;
            // TryGetValue leaves times at 0 for an effect never applied before, so the first
            // application stores 1.
            context.EffectAppliedTimes.TryGetValue(this.effect, out times);
            context.EffectAppliedTimes[this.effect] = times + 1;
            R.game.regime.NetLog("{0}: {1} {2}{3} added.",
                context.Description.name,
                this.effect is Madness ? "madness" : "effect",
                this.effect.name,
                this.effect.hidden ? "(Hidden)" : string.Empty);

            yield return this.effect.onApplyAction;

            if (context.Instance.IsThisSelected)
            {
                yield return this.effect.HeroSelectedAction;
            }
        }
    }
}
