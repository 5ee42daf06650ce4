/*
 * Supplies a fixed, inspector-set list of item instances through the GetItems override of
 * AddItemsAction.
 */
using FullInspector;

namespace Balance
{
    public class AddSpecificItemsAction : AddItemsAction
    {
        [UnityEngine.SerializeField]
        ItemInstance[] items;

        public AddSpecificItemsAction()
        {
			
        }
		
        public AddSpecificItemsAction(ItemInstance[] items)
        {
            this.items = items;
        }
		
        public override System.Collections.Generic.IEnumerable<ItemInstance> GetItems()
        {
            // Returns the array itself, so the result is null if no items were ever set.
            return items;
        }
    }
}
