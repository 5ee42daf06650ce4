/*
 * Starts an occult murder scene in which the context character kills the character holding its
 * active task. The altar and blocker selectors each take the first matching task holder among the
 * current zone's props. Both holders, along with the final-zone flag, are passed to the game
 * panel.
 */
using System.Collections.Generic;
using FullInspector;
using System.Linq;
using UnityEngine;

namespace Balance
{
	[InspectorDropdownName("OccultMurderAction")]
	public class OccultMurderAction : ICharacterModifyAction
	{
		[SerializeField]
		private bool finalZone;

		[SerializeField]
		private ITaskHolderSelector altar;

		[SerializeField]
		private ITaskHolderSelector blocker;
		
		#region ICharacterModifyAction implementation

		public OccultMurderAction ()
		{
		}

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
        {
			CharacterEntity murderer = context;
			CharacterEntity victim = (CharacterEntity)context.ActiveTask.TaskHolder;

			// First throws if a selector finds no prop, so the zone must contain both a matching
			// altar and a matching blocker.
			ITaskHolder props = altar.GetTaskHolders (R.game.world.CurrentZone.AllProps.OfType<ITaskHolder>()).First ();
			ITaskHolder zoneBlocker = blocker.GetTaskHolders (R.game.world.CurrentZone.AllProps.OfType<ITaskHolder>()).First ();

			GamePanel.SceneInstance.OccultMurder (props, zoneBlocker, murderer, victim, finalZone);
            yield break;
        }

        #endregion
	}
}
