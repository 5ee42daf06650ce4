/*
 * Adds time to the remaining lifetime of matching effects. Effects match either by one effect or
 * by having all of the configured tags. Infinite lifetimes are logged as errors and left
 * unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FullInspector;

namespace Balance
{
	[InspectorDropdownName("Add Effect Life Time")]
	public class SetEffectLifeTimeAction : ICharacterModifyAction
	{
		public SetEffectLifeTimeAction()
		{
		}

		[SerializeField]
		private bool byTag;

		[InspectorShowIf("byTag")]
		[SerializeField]
		private EffectTag[] tags;

		[InspectorHideIf("byTag")]
		[SerializeField]
		private Effect forEffect;

		[SerializeField]
		private double time;

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			// In tag mode, an effect matches when every configured tag is among its tags. An empty
			// tag array gives 0 == 0, so every effect matches.
			var effectsToSetLifeTime = context.Effects.FindAll(x => byTag ? this.tags.Intersect(x.effect.tags).Count() == this.tags.Length : x.effect == this.forEffect);
			foreach (var effect in effectsToSetLifeTime) {
				if (effect.lifeTime.Infinite) {
					LogModule<LogModuleConfigs.Global>.e("Can't reduce ininite life time");
				} else {
					// A negative time shortens the effect.
					effect.lifeTime.remainTime += this.time;
				}
			}
			yield break;
		}
	}
}
