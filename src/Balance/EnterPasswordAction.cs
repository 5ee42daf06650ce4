/*
 * Forwards a configured button number, together with the pressing character, to the interface UI
 * on the prop that holds the context's active task; nothing happens if the prop has no such UI.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace Balance
{
	[InspectorDropdownName("EnterPasswordAction")]
	public class EnterPasswordAction : ICharacterModifyAction
	{
		[SerializeField]
		private int number;
		
		#region ICharacterModifyAction implementation
		
		public EnterPasswordAction ()
		{
		}
		
		public IEnumerable<ICharacterModifyAction> Handle (CharacterEntity context)
		{
			PropsEntity props = (PropsEntity)context.ActiveTask.TaskHolder;
			// Passing true includes inactive children, so a hidden interface still receives the
			// press.
			PropsInterfaceUI interfaceUI = props.Instance.GetComponentInChildren<PropsInterfaceUI>(true);
			if(interfaceUI != null){
                interfaceUI.OnButtonPressed(this.number, context);
			}
            yield break;
		}

		#endregion
	}
}
