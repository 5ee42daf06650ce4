/*
 * Allows or disallows a list of tasks on the character under one text key. Allowed tasks can be
 * tied to selected world task holders, or to the holder of the carried object.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;
using UniLinq;

namespace Balance
{
	[InspectorDropdownName("Allow Tasks Action")]
	public class AllowTasksAction : ICharacterModifyAction
	{
		public AllowTasksAction()
		{
		}

		[SerializeField]
		private Task[] tasks;

		[SerializeField]
		private string textKey;

		[SerializeField]
		private bool forSelectedTaskHoldersOnly;

		/// <summary>
		/// Queried against all world props once for each task in the list.
		/// </summary>
		[SerializeField]
		[InspectorShowIf("forSelectedTaskHoldersOnly")]
		private ITaskHolderSelector selector;

		[InspectorHideIf("forSelectedTaskHoldersOnly")]
		[SerializeField]
		private bool forCarriedHolder;

		[SerializeField]
		private bool allow = true;

		/// <summary>
		/// forSelectedTaskHoldersOnly wins over forCarriedHolder. When neither flag is set, ths
		/// stays null when it is passed on.
		/// </summary>
		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
            foreach (var task in this.tasks)
            {
                if (this.allow)
                {
                    List<ITaskHolder> ths = null;
                    if (this.forSelectedTaskHoldersOnly)
                    {
                        ths = selector.GetTaskHolders(R.game.env.world.AllPropsAsHolders).ToList();
                    }
                    else if (this.forCarriedHolder)
                    {
                        ths = new List<ITaskHolder>();
                        // Requires the character to be carrying something, since Carried is
                        // dereferenced.
                        ths.Add(context.Instance.Carried.Holder);
                    }
                    context.AddAllowedTask(task, this.textKey, ths);
                }
                else
                {
                    // Removal uses only the task and text key; holder settings are ignored.
                    context.RemoveAllowedTask(task, this.textKey);
                }
            }
            yield break;
		}
	}
}
