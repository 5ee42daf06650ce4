/*
 * Balance data for an NPC, covering movement, distances, effects, tasks, disappearance, fear
 * triggers and sounds. FullInspector InspectorShowIf attributes hide dependent fields in the
 * inspector until their switch is set. Most values are read-only properties with private setters,
 * and CreateConfig copies the effect-related ones into an AnomalyEffectApplier.Config for a given
 * character.
 */
using FullInspector;
using Balance;
using System;
using UnityEngine;

namespace Balance
{
    public class NPCBehaviour : BalanceObject<NPCBehaviour>
    {
        /// <summary>
        /// Serialized with a default of 0.5 and exposed read-only through TimeScale.
        /// </summary>
        [SerializeField]
        float timeScale = .5f;

        public struct TaskDesc 
        {
            public Task Task { get; private set; }
            public float Distance { get; private set; }
            public bool highPriorityTask { get; private set; }
            public bool Pursuit { get; private set; }

            /// <summary>
            /// PursuitTime is shown in the inspector only while Pursuit is true.
            /// </summary>
            [InspectorShowIf("Pursuit")]
            public float PursuitTime { get; private set; }
        }

        public float AngularSpeed = 360;
        public float OutdoorAcceleration = 3;
        public float IndoorAcceleration = 5;
        public float AnomalyDistance { get; private set; }
        public EffectIntroducerContainer Effects { get; private set; }
        public float AnimationAttackDistance { get; private set; }
        public EffectIntroducerContainer AttackEffects { get; private set; }
        public AssetRef<GameObject> AttackParticlesPrefab { get; private set; }
        public AssetRef<GameObject> Samples { get; private set; }
        public IHolderInteraction[] Interactions { get;private set; }
        public TaskDesc[] Tasks { get; private set; }
        public float TimeScale { get { return timeScale; } }
        public float StoppingDistance { get; private set; }

        public bool UseSpeedModifier { get; private set; }


        public bool AlwaysPursuitTask { get; private set; }
        public float PursuitHeroDistance { get; private set; }
        public ICharacterSelector HeroToPursuit { get; private set; }

        public enum DisappearanceType
        {
            None,
            Time
        }
        public DisappearanceType Disappearance { get; private set; }
        /// <summary>
        /// LifeTime appears only when Disappearance is Time and is hidden with None.
        /// </summary>
        [FullInspector.InspectorShowIf("Disappearance", DisappearanceType.Time)]
        public float LifeTime { get; private set; }
        public Task[] DisappearanceTasks { get; private set; }

        public bool FearLess { get; private set; }

        public bool LightSensitive { get; private set; }

        [FullInspector.InspectorShowIf("LightSensitive")]
        public float FlashlightDistance { get; private set; }
        [FullInspector.InspectorShowIf("LightSensitive")]
        public float FlashlightAcceleration { get; private set; }
        [FullInspector.InspectorShowIf("LightSensitive")]
        public Range<float> RetreatDistance = new Range<float>() { min = 20, max = 30 };



        [FullInspector.InspectorShowIf("LightSensitive")]
        public float RetreatAngleStep { get; private set; }
        [FullInspector.InspectorShowIf("LightSensitive")]
        public int RetreatAngleAttempts { get; private set; }
        [FullInspector.InspectorShowIf("LightSensitive")]
        public ICharacterModifyAction HeroLightAction { get; private set; }

        public bool TemperatureSensitive { get; private set; }

        /// <summary>
        /// The Temperature comparator is shown only while TemperatureSensitive is set.
        /// </summary>
        [FullInspector.InspectorShowIf("TemperatureSensitive")  ]
        public Comparator<float> Temperature { get; private set; }

        /// <summary>
        /// Derived, not stored: true when either light or temperature sensitivity is on, which
        /// shows OnEnterFear and OnExitFear in the inspector.
        /// </summary>
        public bool FearAnything { get { return LightSensitive || TemperatureSensitive; } }

        [FullInspector.InspectorShowIf("FearAnything")]
        public ICharacterModifyAction OnEnterFear { get; private set; }
        [FullInspector.InspectorShowIf("FearAnything")]
        public ICharacterModifyAction OnExitFear { get; private set; }


        public bool SpeedUpNearDoor { get; private set; }
        [FullInspector.InspectorShowIf("SpeedUpNearDoor")]
        public float SpeedUpNearDoorDistance { get; private set; }

        public SoundConfig WalkSound { get; private set; }
        public SoundConfig FearSound { get; private set; }
        public SoundConfig AppearanceSound { get; private set; }
        public SoundConfig DisappearanceSound { get; private set; }

        public SoundConfig AttackSound { get; private set; }

        /// <summary>
        /// Builds a new config on each call. who becomes the character, AttackParticlesPrefab the
        /// particles, Effects and AttackEffects the two effect sets, AnomalyDistance the effect
        /// distance and AnimationAttackDistance the attack distance. Other NPCBehaviour values are
        /// not copied.
        /// </summary>
        public AnomalyEffectApplier.Config CreateConfig(Character who)
        {
            var res = new AnomalyEffectApplier.Config();

            res.character = who;
            res.particles = AttackParticlesPrefab;
            res.effects = Effects;
            res.attackEffects = AttackEffects;

            res.effectDistance = AnomalyDistance;
            res.attackDistance = AnimationAttackDistance;

            return res;
            
        }
    }
}
