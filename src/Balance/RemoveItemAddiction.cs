/*
 * Clears the listed items from the character's addiction collection.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace Balance
{
	[InspectorDropdownName("Remove Item Addiction")]
	public class RemoveItemAddiction : ICharacterModifyAction
	{
		public RemoveItemAddiction()
		{
		}

		[SerializeField]
		private Item[] addictions;

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			// Each listed item is removed on its own, so one item left out doesn't stop the rest.
			foreach (var addiction in this.addictions) {
				context.AddictionItems.Remove(addiction);
			}
			yield break;
		}
	}
}
