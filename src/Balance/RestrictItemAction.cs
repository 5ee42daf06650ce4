/*
 * Adds or removes item use restrictions, keyed by item, in the character's restriction table.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

namespace Balance
{
	[InspectorDropdownName("Restrict Using Item")]
	public class RestrictItemAction : ICharacterModifyAction
	{
		public RestrictItemAction()
		{
		}

		[SerializeField]
		private ItemRestrictionInfo[] items;

		[SerializeField]
		private bool restrict = true;

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			// Adds only missing keys and removes only existing ones. An existing entry is never
			// replaced with new info, and Add never sees a duplicate key.
			foreach (var item in this.items) {
				if (context.RestrictedItems.ContainsKey(item.item)) {
					if (!this.restrict) {
						context.RestrictedItems.Remove(item.item);
					}
				} else {
					if (this.restrict) {
						context.RestrictedItems.Add(item.item, item);
					}
				}
			}
			yield break;
		}
	}
}
