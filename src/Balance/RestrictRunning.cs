/*
 * Overwrites the character's CanRun flag with the configured value. Repeated actions don't stack;
 * the last one handled wins.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

namespace Balance
{
	[InspectorDropdownName("Restrict Running")]
	public class RestrictRunning : ICharacterModifyAction
	{
		public RestrictRunning()
		{
		}

		[SerializeField]
		private bool canRun;

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			context.CanRun = this.canRun;
			yield break;
		}
	}
}
