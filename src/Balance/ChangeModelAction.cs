/*
 * Swaps a character's visual model, either back to its default by passing null to SwapModel or to
 * the model of a configured description. In the second case it attaches an effects applier to the
 * new object, using the configured effect sets and distances. It returns no follow-up actions, and
 * the swap happens only when the caller enumerates Handle.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace Balance
{
    [InspectorDropdownName("ChangeModelAction")]
    public class ChangeModelAction : ICharacterModifyAction
    {
        /// <summary>
        /// When true, every other field is hidden in the inspector and Handle ignores it.
        /// </summary>
        [UnityEngine.SerializeField]
        private bool defaultModel;

        [UnityEngine.SerializeField]
        [InspectorHideIf("defaultModel")]
        private CharacterDescription newDescription;

        [UnityEngine.SerializeField]
        [InspectorHideIf("defaultModel")]
        private EffectIntroducerContainer effects;

        [UnityEngine.SerializeField]
        [InspectorHideIf("defaultModel")]
        private EffectIntroducerContainer attackEffects;

        [InspectorHideIf("defaultModel")]
        [UnityEngine.SerializeField]
        private float effectDistance;

        [UnityEngine.SerializeField]
        [InspectorHideIf("defaultModel")]
        private float attackDistance;
        #region ICharacterModifyAction implementation

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
            if (this.defaultModel)
            {
                context.Instance.SwapModel(null);
            }
            else
            {
				GameObject obj = context.Instance.SwapModel(newDescription);
				// The applier is built on the object that SwapModel returned, so it has to come
				// after the swap; particles are left null.
				context.Instance.CreateEffectsApplier(obj, new AnomalyEffectApplier.Config {character = context.Instance, particles = null, effects = this.effects, attackEffects = this.attackEffects,effectDistance = this.effectDistance, attackDistance = this.attackDistance});
            }
            yield break;
        }

        #endregion
	}
}
