/*
 * Sets the character's task lighter radius to a fixed configured value. Later calls overwrite it
 * rather than adding to it.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace Balance
{
	[InspectorDropdownName("Change Task Lighter Radius")]
	public class ChangeTaskLighterRadius : ICharacterModifyAction
	{
		[SerializeField]
		private float radius;

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			context.TaskLighterRadius = this.radius;
			yield break;
		}
	}
}
