/*
 * Every frame, while its character is up and has an entity, this component checks each squad hero
 * other than that entity against two radii. Heroes inside effectDistance get the enter/exit
 * effects and have Fear toggled. Heroes inside attackDistance who are also visible to the
 * character get attack effects, a particle instance parented to them and the anomaly warning
 * visual. A list and a dictionary record who is affected, so exits can be undone later, and an NPC
 * character is told whether any hero is in attack range. Ctor must run before the first Update,
 * and Stop (also called from OnDestroy) undoes everything still applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using FullInspector;

using Balance;


public class AnomalyEffectApplier : MonoBehaviour
{
	/// <summary>
	/// Settings handed to Ctor; effects and attackEffects must be non-null because Ctor reads their
	/// Enter and Exit sets.
	/// </summary>
	public class Config
	{
		public Character character = null;
		public GameObject particles = null;

		public EffectIntroducerContainer effects = null;
		public EffectIntroducerContainer attackEffects = null;

		public float effectDistance = 0.0f;
		public float attackDistance = 0.0f;
	}


	EffectContainer effects = null;
	EffectContainer attackEffects = null;
	Character character = null;
	GameObject attackParticlesPrefab = null;

	/// <summary>
	/// Heroes currently inside effectDistance; the property hands out this live list, so callers
	/// can change it.
	/// </summary>
	readonly List<CharacterEntity> heroesUnderEffects = new List<CharacterEntity>();
	/// <summary>
	/// Maps each hero under attack effects to the particle instance spawned on it, or to null when
	/// no prefab is configured.
	/// </summary>
	readonly Dictionary<CharacterEntity, GameObject> heroesUnderAttackEffects = new Dictionary<CharacterEntity, GameObject>();

	float effectDistance = 0.0f;
	float attackDistance = 0.0f;
	

	public List<CharacterEntity> HeroesUnderEffects
	{
		get { return heroesUnderEffects; }
	}

	public List<CharacterEntity> HeroesUnderAttackEffects
	{
		// Returns a copy of the keys, so changing the result leaves the dictionary untouched.
		get { return new List<CharacterEntity>(heroesUnderAttackEffects.Keys); }
	}


	/// <summary>
	/// Must be called before Update runs, since every field it sets starts out null or zero.
	/// </summary>
	public void Ctor(AnomalyEffectApplier.Config config)
	{
		character = config.character;
		attackParticlesPrefab = config.particles;

		effects = new EffectContainer
		{
			enter = new EffectApplier(config.effects.Enter),
			exit = new EffectApplier(config.effects.Exit),

			container = config.effects
		};

		attackEffects = new EffectContainer
		{
			enter = new EffectApplier(config.attackEffects.Enter),
			exit = new EffectApplier(config.attackEffects.Exit),

			container = config.attackEffects
		};

		effectDistance = config.effectDistance;
		attackDistance = config.attackDistance;
	}

	public void Stop()
	{
		// Exit effects and the warning reset both walk the list, so the list is cleared only after
		// them.
		heroesUnderEffects.ForEach(OnHeroFar);
		// hero normal color
		heroesUnderEffects.ForEach(hero => hero.Instance.visualAnomalyWarningEnable = false);
		heroesUnderEffects.Clear();

		// Each attack entry releases its particles and exit effects before the dictionary is
		// emptied.
		heroesUnderAttackEffects.ForEach(effect => RemoveAttackEffects(effect.Key));
		heroesUnderAttackEffects.Clear();
	}

	void Update()
	{
		// While fallen or without an entity, nothing is updated, and effects already applied stay
		// in place.
		if (character.IsFallen || character.Entity == null)
		{
			return;
		}

		bool anyInAttackDistance = false;
		bool characterIsHero = character.Entity.Description.IsHero;

		foreach (CharacterEntity hero in R.game.world.squad.Heroes)
		{
			if (hero == character.Entity)
			{
				continue;
			}

			// When the character is itself a hero, heroes with a NewModel are skipped entirely, so
			// their membership is not updated this frame.
			if (characterIsHero)
			{
				if (hero.Instance.NewModel != null)
				{
					continue;
				}
			}

			UpdateEffects(hero);
			// OR-accumulated, so a single hero in attack range is enough to make it true.
			anyInAttackDistance |= UpdateAttackEffects(hero);
		}


		if (R.game.IsMultiPlayer)
		{
			// remove all effect from hero when disconnect
			List<CharacterEntity> disconectedHeroes = R.game.world.squad.FindCharacters(c => c.entityIsDisconected && heroesUnderAttackEffects.ContainsKey(c)).ToList();
			// The candidates are copied with ToList first, because the filter reads the same
			// collections this loop removes from.
			foreach (CharacterEntity heroEntity in disconectedHeroes)
			{
				RemoveAttackEffects(heroEntity);
				heroesUnderAttackEffects.Remove(heroEntity);
			}


			List<CharacterEntity> disconectedHeroesSlow = R.game.world.squad.FindCharacters(c => c.entityIsDisconected && heroesUnderEffects.Contains(c)).ToList();
			foreach (CharacterEntity heroEntity in disconectedHeroesSlow)
			{
				OnHeroFar(heroEntity);
				heroesUnderEffects.Remove(heroEntity);
			}
		}


		// Only NPC characters receive the flag; it is false when no hero is in attack range.
		NPC npc = character as NPC;
		if (npc != null)
		{
			npc.AttackHero(anyInAttackDistance);
		}
	}

	void UpdateEffects(CharacterEntity hero)
	{
		// Three cases: a tracked hero who left or fell gets exit effects and is dropped; a hero in
		// range gets OnHeroNear on every such frame but is added only once; an untracked hero out
		// of range is ignored.
		bool heroIsClose = character.IsCloseEnough(hero, effectDistance);
		bool heroWasClose = heroesUnderEffects.Contains(hero);

		if (heroWasClose && (!heroIsClose || hero.Instance.IsFallen))
		{
			OnHeroFar(hero);
			heroesUnderEffects.Remove(hero);
		}
		else if (heroIsClose)
		{
			OnHeroNear(hero);

			if (!heroWasClose)
			{
				heroesUnderEffects.Add(hero);
			}
		}
	}

	bool UpdateAttackEffects(CharacterEntity hero)
	{
		// A hero counts only when both within attackDistance and visible to the character's
		// Locator.
		bool heroWithinArea = character.IsCloseEnough(hero, attackDistance) &&
			character.Locator.IsVisible(hero);

		// For an untracked hero this is harmless, because RemoveAttackEffects returns early and
		// Remove ignores missing keys.
		if (!heroWithinArea || hero.Instance.IsFallen || character.IsSuffering)
		{
			RemoveAttackEffects(hero);
			heroesUnderAttackEffects.Remove(hero);

			return false;
		}

		ApplyAttackEffects(hero);
		return true;
	}

	void ApplyAttackEffects(CharacterEntity hero)
	{
		// Keeps attack effects and particles to one application per tracked hero.
		if (heroesUnderAttackEffects.ContainsKey(hero))
		{
			return;
		}

		GameObject particles = null;

		if (attackParticlesPrefab != null)
		{
			// The prefab's local position is read first so that the copy keeps the same offset
			// relative to the hero, while its rotation and scale are reset to identity.
			Vector3 localPos = attackParticlesPrefab.transform.localPosition;

			particles = Instantiate(attackParticlesPrefab);
			particles.SetParent(hero.Instance);

			particles.transform.localPosition = localPos;
			particles.transform.localEulerAngles = Vector3.zero;
			particles.transform.localScale = Vector3.one;
		}

		//если этот монстр сам ИМЕЕТ эффект и другого игрока задела атака, этот монстр "убирает" свой эффект и исполбзует его для другого задетого игрока
		if (character.Entity.HeroesUnderAttackEffects.Contains(hero))
		{
			character.Entity.HeroesUnderAttackEffects.Remove(hero);
		}
		else
			attackEffects.OnCharacterEnter(hero);

		// The warning is turned on here and turned off in RemoveAttackEffects and Stop.
		hero.Instance.visualAnomalyWarningEnable = true;
		heroesUnderAttackEffects.Add(hero, particles);
	}

	void RemoveAttackEffects(CharacterEntity hero)
	{
		if (!heroesUnderAttackEffects.ContainsKey(hero))
		{
			return;
		}

		GameObject particles = heroesUnderAttackEffects[hero];

		if (particles != null)
		{
			// Passing true includes inactive children, so they are stopped as well.
			ParticleSystem[] particleSystems = particles.GetComponentsInChildren<ParticleSystem>(true);
			float destroyDelay = 0f;

			foreach (ParticleSystem particleSystem in particleSystems)
			{
				particleSystem.Stop();

				// Destruction waits for the longest start lifetime, so particles already emitted
				// can finish; for lifetimes of 1.5 and 3 seconds, the object is destroyed after 3
				// seconds.
				destroyDelay = Mathf.Max(destroyDelay, particleSystem.startLifetime);
			}

			Destroy(particles, destroyDelay);
		}

		// The dictionary entry is left in place here; each caller removes it itself.
		attackEffects.OnCharacterExit(hero);
		hero.Instance.visualAnomalyWarningEnable = false;
	}

	void OnHeroNear(CharacterEntity hero)
	{
		// Fallen heroes receive neither enter effects nor Fear.
		if (!hero.Instance.IsFallen)
		{
			//если этот монстр сам ИМЕЕТ эффект и другой игрок подошел вблизь, этот монстр "убирает" свой эффект и исполбзует его для другого игрока
			if (character.Entity.HeroesUnderEffects.Contains(hero))
			{
				character.Entity.HeroesUnderEffects.Remove(hero);
			}
			else
				effects.OnCharacterEnter(hero);

			// Fear is set only when it is not set yet and the hero is not carried, so a carried
			// hero keeps its current state.
			if (hero.Instance != null &&
				!hero.Instance.Fear &&
				hero.Instance.Carried == null)
			{
				hero.Instance.Fear = true;
			}
		}
	}

	void OnHeroFar(CharacterEntity hero)
	{
		// Exit effects run even for fallen heroes, unlike enter effects in OnHeroNear.
		effects.OnCharacterExit(hero);

		if (hero.Instance != null &&
			hero.Instance.Fear &&
			hero.Instance.Carried == null)
		{
			hero.Instance.Fear = false;
		}
	}

	void OnDestroy()
	{
		// Destroying the component undoes every effect still applied.
		Stop();
	}
}
