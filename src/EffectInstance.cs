/*
 * Runtime state of one applied effect: its lifetime, the countdown to the next periodic action,
 * and a speed multiplier. Update advances the lifetime by raw dt but the countdown by dt times the
 * multiplier. It yields a removal request once the lifetime completes, then one periodic action
 * per elapsed interval.
 */
using System;
using System.Collections.Generic;
using FullInspector;
using UnityEngine;
using Balance;

[InspectorDropdownName(null)]
public class EffectInstance : IEffectRestriction
{
    public Effect effect { get; private set; }

    public ILifeTime lifeTime { get; set; }

    public EffectInstance(Effect effect)
    {
        this.effect = effect;
        lifeTime = effect.GetLifeTime();
        periodicActionElapsedTime = RestartPeriodicDelta();
    }

    [SerializeField]
    double periodicActionElapsedTime;

    [SerializeField]
    double updateSpeedModifier = 1;

    public void ChangeUpdateSpeedModifier(double value, bool inverse = false)
    {
        // Multipliers stack: applying 2 and then 1.5 gives 3, and an inverse call with 2 brings it
        // back to 1.5.
        if (inverse)
        {
            updateSpeedModifier /= value;
        }
        else
        {
            updateSpeedModifier *= value;
        }
    }

    public bool IsRestrict(Effect effect, CharacterEntity context)
    {
        return this.effect.IsRestrict(effect, context);
    }

    double RestartPeriodicDelta()
    {
        if (effect.RandomRepeatTime)
        {
            float ret = RandomExtensions.Range(R.game.regime.GetLogicRandom(), (float)effect.periodicActionRepeatTimeMax, (float)effect.periodicActionRepeatTimeMin);
            LogModule<LogModuleConfigs.Global>.i("RestartPeriodicDelta: " + ret);
            return ret;
        }
        return effect.periodicActionRepeatTime;
    }

    /// <summary>
    /// As an iterator, this method does nothing, not even the lifetime update, until its result is
    /// enumerated.
    /// </summary>
    public IEnumerable<ICharacterModifyAction> Update(double dt)
    {
        lifeTime.Update(dt);
        dt *= updateSpeedModifier;
        if (lifeTime.isCompleted)
        {
            yield return new RemoveEffectInstance(this);
        }

        if (effect.periodicAction != null)
        {
            periodicActionElapsedTime -= dt;
            // The loop catches up when dt spans several intervals: with interval 1, 0.5 remaining
            // and dt 2.2, the countdown goes to -1.7, then -0.7, then 0.3, yielding the action
            // twice.
            while (periodicActionElapsedTime < 0)
            {
                var delta = RestartPeriodicDelta();
                // A non-positive interval resets the countdown to zero, so the loop ends after one
                // yield.
                if (delta <= 0)
                {
                    periodicActionElapsedTime = 0;
                }
                else
                {
                    periodicActionElapsedTime = periodicActionElapsedTime + delta;
                }
                yield return effect.periodicAction;
            }
        }
    }
}
