/*
 * Removes either one matching instance or all matching instances of an effect, from the character
 * or from the active task's holder. In multiplayer, matching disabled effects are removed as well.
 * Removal is applied right away through HandleAction, and nothing is yielded.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Balance
{
	public class RemoveEffect : ICharacterModifyAction
	{
		public RemoveEffect(Effect effect)
		{
			this.toRemove = effect;
		}

		[SerializeField]
		private bool applyOnHodler;

		[SerializeField]
		private Effect toRemove;

		[SerializeField]
		private bool allStacks;

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			context = this.applyOnHodler ? (CharacterEntity)context.ActiveTask.TaskHolder : context;

			// Take(Count) takes every match. ToList snapshots the matches before removals change
			// the list.
			context.Effects.Where(e => e.effect == this.toRemove).Take(this.allStacks ? context.Effects.Count : 1).ToList()
					.ForEach(e => {
						context.HandleAction(new RemoveEffectInstance(e));
					});

			if (R.game.IsMultiPlayer) {
				context.DisabledEffects(false)
						.Where(x => x.effect == this.toRemove).Take(this.allStacks ? int.MaxValue : 1).ToList()
						.ForEach(e => {
							// Taken off the disabled list first, then removed as a normal
							// instance.
							context.RemoveDisabledEffect(e);
							context.HandleAction(new RemoveEffectInstance(e));
						});
			}

			yield break;
		}
	}
}
