/*
 * Decides whether a character can enter anabiosis and models that anabiosis as a fuel entity that
 * runs down from the character's critical health. CreateAnabiosis returns the entity's existing
 * AnabiosisEntity, or makes a new one only when several conditions hold. The death flag must not
 * be set, critical health must be positive, health must be used up or multiplayer must be on
 * without frozen critical health, and an anabiosis tag must be set. Fuel is clamped between 0 and
 * CriticalHealth. Any write that leaves the entity off fires the "death" trigger.
 */
using System;
using Balance;
using DG.Tweening;
using UnityEngine;
using UniLinq;

public abstract partial class Character : MonoBehaviour, ITaskLocatorHolder
{
    [SerializeField]
    private float criticalHealth;
    [SerializeField]
    private TaskIconTag anabiosisTag;

    public float CriticalHealth { get { return criticalHealth; } }

    public float CriticalHealthConsumption
    {
        // Frozen critical health uses nothing; otherwise the regime's rate is scaled by the
        // entity's modifier.
        get { return Entity.FreezeCriticalHealth ? 0f : R.game.regime.Config.CriticalHealthConsumption * Entity.criticalHealthModifier; }
    }

    public TaskIconTag AnabiosisTag { get { return anabiosisTag; } }

    public AnabiosisEntity CreateAnabiosis()
    {
        if (Animator.GetBool("death"))
            return null;

        if (Entity.AnabiosisEntity != null)
            return Entity.AnabiosisEntity;

        if (CriticalHealth > 0f)
        {
            var gameHasRegimeAnabiosis = R.game.IsMultiPlayer && !Entity.FreezeCriticalHealth;
            if (CriticalHealthConsumption > 0 || gameHasRegimeAnabiosis)
            {
                if (!string.IsNullOrEmpty(anabiosisTag))
                    return new AnabiosisEntity(this.Entity);
            }
        }

        return null;
    }

    public class AnabiosisEntity : FuelEntity
    {
        [SerializeField] private readonly CharacterEntity character;

        public AnabiosisEntity(CharacterEntity character)
        {
            this.character = character;
            StartFuel = character.Instance.CriticalHealth;
        }

        public override TaskIconTag IconTag => character.Instance.AnabiosisTag;
        /// <summary>
        /// Example: a CriticalHealth of 10 with 5 fuel left gives 0.5.
        /// </summary>
        public override float NormalizeFuel => fuel / character.Instance.CriticalHealth;
        public override float Consumption => character.Instance.CriticalHealthConsumption;

        public override float Fuel
        {
            get { return fuel; }
            set
            {
                // The death trigger fires after every write that leaves the entity off, not only
                // on the first one.
                fuel = Mathf.Clamp(value, 0f, character.Instance.CriticalHealth);
                if (!IsOn)
                    character.Instance.Animator.SetTrigger("death");
            }
        }

        public override bool ShouldShowProgress()
        {
            // Progress is shown only while the character is in the Anabiosis state itself, not
            // while it is carried.
            return character.Instance.CurrentState == CharacterState.StateType.Anabiosis;
        }

        public override GameObject CreateInstance()
        {
            throw new InvalidOperationException("Impossible to create character by AnabiosisEntity");
        }
    }
}
