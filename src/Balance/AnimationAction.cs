/*
 * Fires the configured trigger on the first Animator in the task holder's object or its children,
 * and does nothing if either is absent.
 */
using FullInspector;
using UnityEngine;

namespace Balance {
	public class AnimationAction : ITaskAction  {
		[SerializeField]
		private string trigger;
		
		public void Action(ITaskHolder taskHolder) {
			if (taskHolder.InstanceGameObject == null || taskHolder.InstanceGameObject.GetComponentInChildren<Animator>() == null) {
				return;
			}
			taskHolder.InstanceGameObject.GetComponentInChildren<Animator>().SetTrigger(trigger);
		}
	}
}
