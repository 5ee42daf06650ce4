/*
 * Picks one of two actions to run next, depending on whether all configured trigger conditions
 * hold for the character.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Balance
{
	public class IfElseCharacterAction : ICharacterModifyAction
	{
		public IfElseCharacterAction()
		{
		}

		[SerializeField]
		private ITriggerCondition[] rules;

		[SerializeField]
		private ICharacterModifyAction mainAction;

		[SerializeField]
		private ICharacterModifyAction alternativeAction;

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			// An empty rules array passes All, so mainAction is chosen. The yielded action can be
			// null if unset.
			if (this.rules.All(r => r.CanTrigger(context))) {
				yield return this.mainAction;
			} else {
				yield return this.alternativeAction;
			}
		}
	}
}
