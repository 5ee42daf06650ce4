/*
 * Replaces the lifetime of every active instance of one effect with a fresh lifetime that is
 * either infinite or set to the configured time.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

namespace Balance
{
	public class ChangeEffectLifeTime : ICharacterModifyAction
	{
		public ChangeEffectLifeTime()
		{
		}

		[SerializeField]
		private Effect forEffect;

		[SerializeField]
		private bool infinite;

		[InspectorHideIf("infinite")]
		[SerializeField]
		private double time;

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			var effectsToSetLifeTime = context.Effects.FindAll(x => x.effect == this.forEffect);
			foreach (var effect in effectsToSetLifeTime) {
				// Each instance gets its own new object, so later changes to one don't affect the
				// others.
				effect.lifeTime = new SimpleLifeTime {
					Infinite = this.infinite,
					time = this.time
				};
			}
			yield break;
		}
	}
}
