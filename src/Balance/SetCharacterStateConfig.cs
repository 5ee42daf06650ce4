/*
 * Task action that applies each configured state config to the holder's character and passes
 * forceUpdateState through. The holder must be a CharacterEntity, or the cast throws.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace Balance {
	public class SetCharacterStateConfig : ITaskAction {
		[SerializeField]
		private bool forceUpdateState;
		[SerializeField]
		private Dictionary<CharacterState.StateType, CharStateConfig> configs;

		public void Action(ITaskHolder taskHodler) {
			var heroEntity = (CharacterEntity)taskHodler;
			foreach (var kvp in configs) {
				heroEntity.Instance.SetCharacterStateConfig(kvp.Key, kvp.Value, forceUpdateState);
			}
		}
	}
}
