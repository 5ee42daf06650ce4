/*
 * Removes one specific effect instance from the character. When the removal succeeds, it logs the
 * result and yields the effect's post action, plus its hero-deselected action if this character is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FullInspector;
using System.Xml.Serialization;

namespace Balance
{
	[InspectorDropdownName(null)]
	public class RemoveEffectInstance : ICharacterModifyAction
	{
		private EffectInstance effectInstance;

		public RemoveEffectInstance(EffectInstance eI)
		{
			this.effectInstance = eI;
		}

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			int wasEffects = 0;
			// Stacks are counted before removal only for the log. For example, 3 stacks log "(Can
			// stack: 3-1)".
			if(effectInstance.effect.CanStack)
			{
				wasEffects = context.Effects.Count(e => e.effect == effectInstance.effect);
			}
			// If the instance is no longer present, nothing is logged or yielded.
			if (context.Effects.Remove(this.effectInstance)) {
				R.game.regime.NetLog("{0}: {1} {2}{3} removed{4}.", 
					context.Description.name, 
					effectInstance.effect is Madness ? "madness" : "effect",
					effectInstance.effect.name,
					this.effectInstance.effect.hidden ? "(Hidden)" : string.Empty, 
					effectInstance.effect.CanStack ? $"(Can stack: {wasEffects}-1)" : string.Empty);

				yield return this.effectInstance.effect.postAction;

				if (context.Instance.IsThisSelected) {
					yield return this.effectInstance.effect.HeroDeselectedAction;
				}
			}
		}
	}
}
