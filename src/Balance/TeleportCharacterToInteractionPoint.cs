/*
 * Moves the character to the first interaction point of its active task and copies that point's
 * rotation.
 */
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

namespace Balance
{
	public class TeleportCharacterToInteractionPoint : ICharacterModifyAction
	{
		public TeleportCharacterToInteractionPoint()
		{
		}

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			// Without an active task there is no point to use, so nothing happens.
			if (context.ActiveTask == null) {
				yield break;
			}
			var points = context.ActiveTask.TaskHolder.points;

			if (points.Count() == 0) {
				LogModule<LogModuleConfigs.Global>.e("No active interaction points.");
				yield break;
			}
			var point = points.First();
			context.Instance.TeleportTo(point.transform.position, false);
			// The point's world rotation is written as the character's local rotation.
			context.Instance.transform.localEulerAngles = point.transform.eulerAngles;
		}
	}
}
