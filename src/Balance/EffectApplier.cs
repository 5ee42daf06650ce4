/*
 * Applies and cancels effects on a character as its trigger conditions dictate. Each Update checks
 * every introducer's apply conditions first and only then every cancel condition, so an effect
 * applied and cancelled in one pass is added and then removed. An introducer holds either a fixed
 * effect or the madness flag. A madness is chosen at random from the regime config when applied
 * and removed as a random madness when cancelled. An introducer triggers only when it has
 * conditions and all of them pass.
 */
using System.Collections.Generic;
using Balance;
using FullInspector;
using UnityEngine;

namespace Balance
{
    public class EffectApplier
    {
		[SerializeField]
        IEnumerable<EffectIntroducer> introducers;

        public EffectApplier(IEnumerable<EffectIntroducer> introducers)
        {
            this.introducers = introducers;
        }

        public void Update(CharacterEntity character)
        {
            ApplyAllEffects(character);
            CancelAllEffects(character);
        }

        void ApplyEffect(CharacterEntity character, EffectIntroducer introducer)
        {
            if (!introducer.CanApply(character)) return;

			var effect = !introducer.isMadness ? introducer.GetEffect() : introducer.GenEffect(character);

            if (effect == null) return;

            // A non-stacking effect is added only when the character lacks it. A stacking one is
            // added on every pass whose conditions hold.
            if (effect.CanStack || !character.HasEffect(effect))
                character.HandleAction(new AddEffect(effect));
        }

        void CancelEffect(CharacterEntity character, EffectIntroducer introducer)
        {
            if (!introducer.CanCancel(character)) return;

			if (introducer.isMadness)
			{
				character.HandleAction(new RemoveRandomMadness());
				return;
			}

            var effect = introducer.GetEffect();
            if (character.HasEffect(effect))
            {
                // Iterates a snapshot list, so removals made while handling don't alter the
                // sequence being enumerated.
                var effects = new List<EffectInstance>(character.Effects);
                foreach (var ef in effects)
                {
                    if (ef.effect == effect)
                    {
                        character.HandleAction(new RemoveEffectInstance(ef));
						// A stacking effect loses one instance per cancel, so three stacks need
						// three cancelling passes. A non-stacking effect loses every matching
						// instance at once.
						if (effect.CanStack)
							break;
                    }
                }
            }
        }

        void ApplyAllEffects(CharacterEntity character)
        {
            foreach (var introducer in introducers)
            {
                ApplyEffect(character, introducer);
            }
        }

        void CancelAllEffects(CharacterEntity character)
        {
            foreach (var introducer in introducers)
            {
                CancelEffect(character, introducer);
            }
        }
    }
}

/// <summary>
/// Groups introducers and actions for entering and leaving; they can be set only inside the class.
/// </summary>
public class EffectIntroducerContainer
{
    public EffectIntroducer[] Enter { get; private set; }

    public ICharacterModifyAction OnEnter { get; private set; }

    public EffectIntroducer[] Exit { get; private set; }

    public ICharacterModifyAction OnExit { get; private set; }
}

public class EffectIntroducer 
{
    [InspectorHeader("             ")]
    [InspectorDivider]
    public bool isMadness;

	[SerializeField]
	[InspectorHideIf("isMadness")]
	Effect effect;

    [SerializeField]
    private ITriggerCondition[] applyConditions;

    [SerializeField]
    private ITriggerCondition[] cancelConditions;

	/// <summary>
	/// Valid only for madness introducers; otherwise it logs an error and returns null. GetEffect
	/// is the reverse case.
	/// </summary>
	public Effect GenEffect(CharacterEntity context)
    {
		if (isMadness)
		{
			return R.game.regime.Config.Madnesses.ChooseRandomMadness(context);
		}

        LogModule<LogModuleConfigs.Global>.e("Can't gen not madness effect", new object[0]);
        return null;
	}

	public Effect GetEffect()
	{
		if (!isMadness)
		{
			return effect;
		}

		LogModule<LogModuleConfigs.Global>.e("Can't get madness effect", new object[0]);
		return null;
	}

    public bool CanApply(CharacterEntity character)
    {
        return CheckConditions(applyConditions, character);

    }

    public bool CanCancel(CharacterEntity character)
    {
        return CheckConditions(cancelConditions, character);
    }

    /// <summary>
    /// A null or empty list returns false, so an introducer with no apply conditions never applies.
    /// Otherwise every condition must pass.
    /// </summary>
    bool CheckConditions(ITriggerCondition[] conditions, CharacterEntity character)
    {
        if ((conditions == null) || (conditions.Length == 0)) return false;

        for (int i = 0; i < conditions.Length; ++i)
            if (!conditions[i].CanTrigger(character)) return false;
        return true;
    }
}
