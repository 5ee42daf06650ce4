/*
 * Builds three kinds of runnable actions, each with Start, Cancel and Complete, from a task holder
 * and a subject character. Each CreateInstance casts the holder to the entity type it needs and
 * returns null when the cast fails or, for props, when the props type is filtered out, so callers
 * must handle a null instance. The hero actions freeze or pause a character and then restore it.
 * The props action attaches emitter copies to mesh renderers and destroys them at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Balance
{
    public class DisappearHero : IHolderInteraction
    {
        public GameObject KillHeroParticlesPrefab { get; private set; }
        public float DisappearanceTime { get; private set; }
        public IHolderInteractionInstance CreateInstance(ITaskHolder holder, Character subject)
        {
            CharacterEntity character = holder as CharacterEntity;
            if (character == null)
            {
                return null;
            }
            // The action keeps the character's Instance, the subject as the anomaly to face, and
            // this config for its prefab and disappearance time.
            return new DisappearHeroAction(character.Instance, subject, this);
        }
        public class DisappearHeroAction : IHolderInteractionInstance
        {
            DisappearHero parent;

            GameObject killHeroParticlesInstance;

            Character character;

            Character anomaly;

            public DisappearHeroAction(Character character, Character subject, DisappearHero parent)
            {
                this.character = character;
                this.anomaly = subject;
                this.parent = parent;
            }

            public void Start()
            {

                // Start works in this order: it sets the busy flag, parents particles to the
                // character at zero local offset and rotation, fires the kill trigger, and forces
                // the character to face the anomaly. It then stops movement, decision making and
                // the agent, so nothing moves or turns the character during the effect.
                character.IsBusyByAnomaly = true;
                killHeroParticlesInstance = Object.Instantiate<GameObject>(parent.KillHeroParticlesPrefab);
                killHeroParticlesInstance.SetParent(character);
                killHeroParticlesInstance.transform.localPosition = Vector3.zero;
                killHeroParticlesInstance.transform.localEulerAngles = Vector3.zero;

                character.Animator.SetTrigger("anomalyKills");

                character.Angle = character.GetLookAtAngle(((Component)anomaly).transform.position);
                character.forcingAngle = character.GetLookAtAngle(((Component)anomaly).transform.position);
                character.ForceAngle = true;

                character.Model.transform.localRotation = Quaternion.identity;

                character.StopMoving();

                if(character.MakingDecision != null)
                {
                    character.MakingDecision.Dtor(true);
                }
                character.Agent.enabled = false;
                if(character is Hero)
                {
                    (character as Hero).Target.SetActive(false);
                }
            }
            public void Cancel()
            {
                // Cancel undoes Start's changes to the flag, particles, agent, forced angle and
                // hero Target, and fires anomalyDied. It also sets wasKilledByAnomaly, so a
                // cancelled action still leaves that mark.
                character.wasKilledByAnomaly = true;
                character.IsBusyByAnomaly = false;
                Object.Destroy(killHeroParticlesInstance);
                character.Animator.SetTrigger("anomalyDied");
                character.Agent.enabled = true;
                character.ForceAngle = false;
                if(character is Hero)
                {
                    (character as Hero).Target.SetActive(true);
                }
            }
            public void Complete()
            {
                // In a MultiPlayer regime, completion runs Cancel, so the character is restored
                // with wasKilledByAnomaly set. Otherwise only the busy flag and forced angle are
                // cleared, and Disappear runs with the config's DisappearanceTime.
                if (R.game.regime is MultiPlayer)
                {
                    Cancel();
                }
                else
                {
                    character.IsBusyByAnomaly = false;
                    character.ForceAngle = false;
                    character.Disappear(parent.DisappearanceTime, false);
                }
            }
        }
    }

    public class KickHero : IHolderInteraction
    {
        public IHolderInteractionInstance CreateInstance(ITaskHolder holder, Character subject)
        {
            CharacterEntity character = holder as CharacterEntity;
            if (character == null)
            {
                return null;
            }
            return new KickHeroAction(character.Instance);
        }

        public class KickHeroAction : IHolderInteractionInstance
        {
            Character character;

            public KickHeroAction(Character character)
            {
                this.character = character;
            }

            public void Start()
            {
                // Stops movement and the agent before disabling it. Cancel and Complete both
                // enable the agent before calling Resume, because Unity's NavMeshAgent calls need
                // an enabled agent.
                character.StopMoving();
                character.Agent.Stop();
                character.Agent.enabled = false;
            }
            public void Cancel()
            {
                character.Agent.enabled = true;
                character.Agent.Resume();
            }
            public void Complete()
            {
                character.Agent.enabled = true;
                character.Agent.Resume();
            }
        }
    }


    public class PropsParticles : IHolderInteraction
    {
        public GameObject ParticlesPrefab { get; private set; }
        [SerializeField]
        bool customProps;
        [FullInspector.InspectorShowIf("customProps")]
        [SerializeField]
        List<CommonProps> suitableProps;

        public IHolderInteractionInstance CreateInstance(ITaskHolder holder, Character subject)
        {
            PropsEntity props = holder as PropsEntity;
            if (props == null)
            {
                return null;
            }
            // With customProps off, every PropsEntity gets particles. With it on, only props whose
            // Props value is in suitableProps do, and all others get null.
            if (!customProps || suitableProps.Contains(props.Props))
            {
                return new PropsParticleInstance(props.Instance, this);
            }
            return null;

            
        }

        public class PropsParticleInstance : IHolderInteractionInstance
        {
            List<GameObject> particlesInstances;

            PropsParticles parent;

            IProps props;

            public PropsParticleInstance(IProps props, PropsParticles parent)
            {
                this.props = props;
                this.parent = parent;
                particlesInstances = new List<GameObject>();
            }

            public void Start()
            {
                // Passing true includes inactive children. A props object with three mesh
                // renderers therefore gets three particle copies, each parented to its renderer at
                // zero local offset and rotation.
                var renderers = ((Component)props).GetComponentsInChildren<MeshRenderer>(true);
                foreach(var renderer in renderers)
                {
                    var instance = Object.Instantiate<GameObject>(parent.ParticlesPrefab);
                    instance.SetParent(renderer);
                    instance.transform.localPosition = Vector3.zero;
                    instance.transform.localEulerAngles = Vector3.zero;

                    var particles = instance.GetComponentsInChildren<ParticleSystem>();
                    foreach (var particle in particles) {
                        // The shape module is a Unity struct accessor that writes through to its
                        // ParticleSystem, so setting its fields changes the system without
                        // assigning the module back. Each system then emits from the triangles of
                        // this renderer's mesh.
                        var shape = particle.shape;
                        shape.shapeType = ParticleSystemShapeType.MeshRenderer;
                        shape.meshShapeType = ParticleSystemMeshShapeType.Triangle;
                        shape.meshRenderer = renderer;
                    }

                    particlesInstances.Add(instance);
                    
                    // Deactivating and reactivating the copy runs its components through disable
                    // and enable after the shape edits.
                    instance.SetActive(false);
                    instance.SetActive(true);
                }
            }
            public void Cancel()
            {
                // Destroys every copy made by Start and empties the list; Complete does the same
                // by calling Cancel.
                particlesInstances.ForEach(instance => Object.Destroy(instance));
                particlesInstances.Clear();
            }
            public void Complete()
            {
                Cancel();
            }
        }
    }
}
