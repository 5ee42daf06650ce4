/*
 * Builds two text panels for the squad heroes captured at Start. Every frame, PrepareInfo rebuilds
 * the shared builder with each hero's name, room temperature, stats and active effects.
 * Separately, the StatsDelta coroutine samples every hero's stats once per updateTime seconds.
 * CalcDeltaStats compares each sample with the one stored in prevCharactersStats to print how much
 * each stat moved. The hero list is copied once in Start, so heroes who join the squad later are
 * not shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Balance;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class CharacterStatsUI : MonoBehaviour
{
	[SerializeField] private Text text;
	[SerializeField] private Text deltaStatsText;
	[SerializeField] private float updateTime = 1;
	public List<CharacterEntity> characters;

	/// <summary>
	/// Holds the last stat sample for each hero, keyed by the entity's Instance and then by stat
	/// type name; CalcDeltaStats replaces it on every sample.
	/// </summary>
	private Dictionary<Character, Dictionary<string, double>> prevCharactersStats = 
		new Dictionary<Character, Dictionary<string, double>>();
	private StringBuilder builder = new StringBuilder();

	// Use this for initialization
	void Start ()
	{
		characters = R.game.world.squad.Heroes.ToList();
		StartCoroutine(StatsDelta());
	}

	// Update is called once per frame
	void Update () 
	{
		PrepareInfo();
		text.text = builder.ToString();
	}

	private void PrepareInfo()
	{
		// The builder is reused every frame, so it is emptied here rather than reallocated.
		builder.Remove(0, builder.Length);
		foreach (var context in characters)
		{
			builder.Append(context.Description.name);
			builder.Append(Environment.NewLine);

			//show environment temperature in character entity
			builder.Append("EnvironmentTemperature - ");
			// A hero outside any room shows a temperature of "0".
			if (context.CurrentRoom != null)
			{
				builder.Append(context.CurrentRoom.Temperature);
			}
			else
			{
				builder.Append("0");
			}
			builder.Append(Environment.NewLine);
			builder.Append(Environment.NewLine);

			//Enable for see all stats on characters:
			if (B.gameSettings.cheats.ShowAllStats)
			{
				builder.Append(context.stats);
				foreach (var effect in context.Effects)
				{
					if (effect.effect.periodicAction is ChangeStats)
					{
						StatValue[] statChange = (effect.effect.periodicAction as ChangeStats).Changes;
						foreach (var stat in statChange)
						{
							builder.Append(stat + "\n");
						}
					}
				}
			}

			// The stats and effect list are printed whether or not the cheat block above already
			// printed them, so with ShowAllStats on they appear twice.
			builder.Append(context.stats);
			foreach (var effect in context.Effects)
			{
				builder.Append(effect.effect.name);
				StatsChanging(effect);
			}
			builder.Append(Environment.NewLine);
		}
	}

	void StatsChanging(EffectInstance effect)
	{
		builder.Append(Environment.NewLine);
		if (effect.effect.periodicAction is ChangeStats)
		{
			var periodicAction = effect.effect.periodicAction as ChangeStats;
			foreach (var changes in periodicAction.Changes)
			{
				builder.Append(changes.type.name + " ");
				var value = changes.GetValue();
				// A zero change prints only the stat type name, with no number after it.
				if (value != 0)
				{
					builder.Append(value);
				}
				builder.Append(Environment.NewLine);
			}
		}
	}

	/// <summary>
	/// Runs for as long as the object is active and rewrites the whole delta panel on each pass.
	/// The first pass shows only names, because no earlier sample exists yet.
	/// </summary>
	IEnumerator StatsDelta()
	{
		while (gameObject.activeSelf)
		{
			var newBuilder = new StringBuilder();
			foreach (var context in characters)
			{
				var new_DeltaStats = CalcDeltaStats(context);

				newBuilder.Append(context.Description.name);
				newBuilder.Append(Environment.NewLine);

				if (context.AnabiosisEntity != null)
				{
					newBuilder.Append("Critical health consumption: " + context.AnabiosisEntity.Consumption.ToString("0.00"));
					newBuilder.Append(Environment.NewLine);
				}

				foreach (var key in new_DeltaStats.Keys)
				{
					newBuilder.Append(key + ": " + new_DeltaStats[key].ToString("0.00"));
					newBuilder.Append(Environment.NewLine);
				}

				newBuilder.Append(Environment.NewLine);
			}
			deltaStatsText.text = string.Empty;
			deltaStatsText.text = newBuilder.ToString();

			yield return new WaitForSeconds(updateTime);
		}
	}

	Dictionary<string, double> CalcDeltaStats(CharacterEntity context)
	{
		Dictionary<string, double> deltaStats = new Dictionary<string, double>();
		Dictionary<string, double> new_PrevStats = new Dictionary<string, double>();
		// Stat type names must be unique per hero, since Dictionary.Add throws on a repeated key.
		foreach (var stats in context.stats.Values)
		{
			new_PrevStats.Add(stats.type.name, stats.value);
		}

		Dictionary<string, double> charecterStats;
		// A hero with no stored sample leaves charecterStats null, and deltaStats is returned
		// empty.
		prevCharactersStats.TryGetValue(context.Instance, out charecterStats);
		if (charecterStats != null)
		{
			foreach (var stats in context.stats.Values)
			{
				// Each stat name present now must also be in the previous sample for this indexer
				// to succeed. For example, health 80 last time and 75 now gives -5, shown as
				// "-5.00".
				var old = charecterStats[stats.type.name];
				var new_ = new_PrevStats[stats.type.name];

				deltaStats.Add(stats.type.name, new_ - old);
			}
		}

		// The new sample always replaces the stored one, so the next call measures change over one
		// interval only.
		if (prevCharactersStats.ContainsKey(context.Instance))
		{
			prevCharactersStats[context.Instance] = new_PrevStats;
		}
		else
		{
			prevCharactersStats.Add(context.Instance, new_PrevStats);
		}
		return deltaStats;
	}
}
