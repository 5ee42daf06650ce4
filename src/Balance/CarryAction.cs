/*
 * Toggles carrying. With empty hands, the character picks up the active task's holder and attaches
 * it to the configured bone. Otherwise it drops what it holds.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;

namespace Balance
{
	public class CarryAction : ICharacterModifyAction
	{
		public CarryAction()
		{
		}

		[SerializeField]
		private string boneToAttach;

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			if (context.Instance.Carried == null) {
				// Requires an active task whose holder object has an ITaskLocatorHolder component.
				var holder = context.ActiveTask.TaskHolder.InstanceGameObject.GetComponent<ITaskLocatorHolder>();
				context.Instance.Carry(holder, this.boneToAttach);
			} else {
				context.Instance.Drop(90);
			}

			yield break;
		}
	}
}
