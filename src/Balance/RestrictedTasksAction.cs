/*
 * Adds or removes restrictions for each configured task under one text key on the character.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

namespace Balance
{
	[InspectorDropdownName("Restrict Tasks Action")]
	public class RestrictedTasksAction : ICharacterModifyAction
	{
		public RestrictedTasksAction()
		{
		}

		[SerializeField]
		private Task[] tasks;

		[SerializeField]
		private string textKey;

		[SerializeField]
		private bool restrict = true;

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			// The same text key is used for every task, so one action can lift only the entries it
			// added under that key.
			foreach (var task in this.tasks) {
				if (this.restrict) {
					context.AddRestrictedTask(task, this.textKey);
				} else {
					context.RemoveRestrictedTask(task, this.textKey);
				}
			}
			yield break;
		}
	}
}
