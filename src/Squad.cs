/*
 * Keeps the party's characters in one list and builds filtered read-only views from it by
 * disconnected, appearing and hero state. Adding a character also records it in a known set that
 * removal leaves alone. A known-equipment set and a lazily created item pool sit alongside. Other
 * methods search, trigger the ending dialog when no hero stands, remove anomalies, number NPC ids
 * and teleport heroes around a point.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Balance;

public class Squad
{
	[SerializeField]
	private List<CharacterEntity> _characters = new List<CharacterEntity>();

	[SerializeField]
	private ItemsPool items;

	[SerializeField]
	private HashSet<Balance.Equipment> knownEquipment = new HashSet<Balance.Equipment>();

	[SerializeField]
	private HashSet<CharacterEntity> knownCharacters = new HashSet<CharacterEntity>();

	[SerializeField]
	private int anomalyCount;

	public HashSet<Balance.Equipment> KnownEquipment
	{
		get { return knownEquipment; }
	}

	public HashSet<CharacterEntity> KnownCharacters
	{
		get { return knownCharacters; }
	}

	public ItemsPool Items
	{
		get
		{
			// Created on first read, from int.MaxValue, when nothing was assigned or deserialized.
			items = items ?? new ItemsPool(int.MaxValue);
			return items;
		}
		set
		{ 
			items = value; 
		}
	}

	public ReadOnlyCollection<CharacterEntity> AllCharacters
	{
		get
		{
			return _characters.AsReadOnly();
		}
	}

	public ReadOnlyCollection<CharacterEntity> Characters
	{
		get
		{
			// FindAll builds a new list on each read, so this property and the filtered ones below
			// return snapshots. Only AllCharacters wraps the live list.
			return _characters.FindAll(c => !c.entityIsDisconected && !c.Appearing).AsReadOnly();
		}
	}

	public ReadOnlyCollection<CharacterEntity> Heroes
	{
		get
		{
			return _characters.FindAll(entity => !entity.entityIsDisconected && entity.Instance != null && entity.Instance.Is<Hero>()).AsReadOnly();
		}
	}

	public ReadOnlyCollection<CharacterEntity> AllHeroes
	{
		get
		{
			// Holds heroes whether connected or not, plus every disconnected entity whatever its
			// type.
			return _characters.FindAll(entity => entity.Instance.Is<Hero>() || entity.entityIsDisconected).AsReadOnly();
		}
	}

	public ReadOnlyCollection<CharacterEntity> CharactersExceptHeroes
	{
		get
		{
			// Characters drops appearing entities while Heroes does not, so an appearing hero is
			// in neither result.
			return UniLinq.Enumerable.Except(Characters, Heroes).ToList().AsReadOnly();
		}
	}

	public ReadOnlyCollection<ITaskHolder> HeroesAsHolders
	{
		get
		{
			return _characters.FindAll(entity => !entity.entityIsDisconected && entity.Instance != null && entity.Instance.Is<Hero>()).ConvertAll(x => (ITaskHolder)x).AsReadOnly();
		}
	}

	public ReadOnlyCollection<CharacterEntity> DisconectedCharacters
	{
		get
		{
			return _characters.FindAll(c => c.entityIsDisconected).AsReadOnly();
		}
	}

	public CharacterEntity FindCharacter(Func<CharacterEntity, bool> selector)
	{
		foreach (var item in _characters)
		{
			if (selector(item))
			{
				return item;
			}
		}

		return null;
	}

	public IEnumerable<CharacterEntity> FindCharacters(Func<CharacterEntity, bool> selector)
	{
		foreach (var item in _characters)
		{
			if (selector(item))
			{
				yield return item;
			}
		}
	}

	public void CheckGameOver(CharacterEntity except = null)
	{
		// Counts heroes, other than except, that are not fallen or are in the Disappear state.
		// Zero shows the ending dialog. For example, with two heroes where one has fallen and the
		// other is passed as except, the count is 0.
		if (Heroes.Count(character => (!character.Instance.IsFallen || character.Instance.CurrentState == CharacterState.StateType.Disappear) && character != except) == 0)
		{
			GamePanel.SceneInstance.ShowEndingDialog();
		}
	}

	public void AddCharacter(CharacterEntity c)
	{
		if (!_characters.Contains(c))
		{
			_characters.Add(c);
			// The known set is never trimmed by RemoveCharacter, so it remembers every character
			// ever added.
			knownCharacters.Add(c);
		}
	}

	public string SetIdNpc()
	{
		// The counter only rises, so ids run NPC1, NPC2 and so on. It is serialized with the
		// squad.
		anomalyCount++;
		return "NPC"+anomalyCount;
	}

	public void RemoveCharacter(CharacterEntity c)
	{
		_characters.Remove(c);
	}

	public void RemoveAnomaliesAnyway()
	{
		// Removes connected entities that are appearing or whose instance is an NPC. Disconnected
		// entities stay.
		_characters.RemoveAll(c => (c.Appearing || c.Instance is NPC) && !c.entityIsDisconected);
	}

	public void CopyAllCharactersEntities(List<CharacterEntity> list)
	{
		list.AddRange(_characters);
	}

	public void TeleportHeroesTo(Vector3 pos, bool onlyAlive = false)
	{
		int i = 0;
		// Heroes are read from R.game.world.squad.
		foreach (var hero in R.game.world.squad.AllHeroes)
		{
			// i counts every hero, including those without an instance, so such a hero still uses
			// up one of the three slots.
			++i;
			// A hero with no instance only has its stored position set, and the loop moves on to
			// the next hero.
			if (hero.Instance == null)
			{
				hero.SetEntityPos(pos);
				continue;
			}

			var agent = hero.Instance.Agent;
			var angle = UnityRandom.value * Mathf.PI * 2;
			// A random horizontal offset of twice the agent radius: with radius 0.5 it has length
			// 1. It is added to a fixed half-unit offset for each slot.
			var delta = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * agent.radius * 2;

			// Only slots 1 to 3 are teleported. A fourth or later hero with an instance stays
			// where it is.
			switch (i)
			{
				case 1:
					hero.Instance.TeleportTo(delta + pos + Vector3.back / 2 + Vector3.left / 2, forceGround: true);
					break;
				case 2:
					hero.Instance.TeleportTo(delta + pos + Vector3.forward / 2, forceGround: true);
					break;
				case 3:
					hero.Instance.TeleportTo(delta + pos + Vector3.back / 2 + Vector3.right / 2, forceGround: true);
					break;
			}
		}
	}
}
