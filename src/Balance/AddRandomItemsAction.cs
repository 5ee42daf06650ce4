/*
 * Builds the item list for the base class from a probability table. It yields either a single
 * budget-generated item or up to maxCount generated items.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

namespace Balance
{
	public class AddRandomItemsAction : AddItemsAction
	{
		public AddRandomItemsAction()
		{
		}

		[SerializeField]
		private ItemProbabilityTable table;

		/// <summary>
		/// Hidden and ignored when fromRandomBudget is set.
		/// </summary>
		[InspectorHideIf("fromRandomBudget")]
		[SerializeField]
		private int maxCount;

		[SerializeField]
		private bool fromRandomBudget;

		[System.Obsolete("Don't use this for AddRandomItemsAction!!!")]
		public override IEnumerable<ItemInstance> GetItems()
		{
			if(this.fromRandomBudget)
			{
				var item = table.GetBudget(null).GenerateItem();
				// Wrapped in a list so callers get zero or one item and never null.
				return item != null ? new List<ItemInstance>() { item } : new List<ItemInstance>();
			}

			var items = new ObjectGenerator<ItemInstance>(table, this.maxCount);
			return items.GenerateItems();
		}
	}
}
