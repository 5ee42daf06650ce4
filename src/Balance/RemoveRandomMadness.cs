/*
 * Asks the game regime to pick a random madness entry for the character and returns a RemoveEffect
 * for its effect, or returns nothing when the regime gives back null.
 */
using System.Collections.Generic;

namespace Balance
{
	public class RemoveRandomMadness : ICharacterModifyAction
	{
		#region ICharacterModifyAction implementation

		public IEnumerable<ICharacterModifyAction> Handle (CharacterEntity context)
		{
			var toRemove = R.game.regime.RemoveRandomMadness(context);
            if (toRemove == null)
				yield break;

            yield return new RemoveEffect(toRemove.effect);
		}

		#endregion

		public RemoveRandomMadness ()
		{
		}
	}
}
