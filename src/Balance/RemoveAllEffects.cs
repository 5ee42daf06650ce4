/*
 * Removes every effect from the character by yielding one RemoveEffectInstance for each effect.
 */
using System.Collections.Generic;
using System.Linq;

namespace Balance
{
	public class RemoveAllEffects : ICharacterModifyAction
	{
		public RemoveAllEffects()
		{
		}

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			// Works on a copy, so the effect list can change while the copy is being walked.
			foreach (var e in context.Effects.ToList()) {
				yield return new RemoveEffectInstance(e);
			}
		}
	}
}
