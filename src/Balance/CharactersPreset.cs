/*
 * Holds the configured character and anomaly descriptions.
 */
using FullInspector;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace Balance
{
	public class CharactersPreset : BalanceObject<CharactersPreset>
	{
		[SerializeField]
		private CharacterDescription[] characters;

		[SerializeField]
		private CharacterDescription[] anomalies;

		public int Count { get { return B.gameSettings.minCharactersToStart; } }

		/// <summary>
		/// Yields only the first minCharactersToStart entries, or fewer when the array is shorter:
		/// a setting of 3 over 5 characters yields the first 3.
		/// </summary>
		public IEnumerable<CharacterDescription> Characters { get { return characters.Take(Count); } }

		public IEnumerable<CharacterDescription> AllCharacters { get { return characters; } }

        public IEnumerable<CharacterDescription> AllAnomalies { get { return anomalies; } }
	}
}
