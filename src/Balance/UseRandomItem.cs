/*
 * Uses one random readable item that has a use task, chosen with the regime's logic random source,
 * through the inventory's UseItems. A null choice ends the action, and it returns no follow-up
 * actions.
 */
using UniLinq;
using System.Collections.Generic;
using FullInspector;

namespace Balance
{
    [InspectorDropdownName("UseRandomItem")]
    public class UseRandomItem : ICharacterModifyAction
    {
        #region ICharacterModifyAction implementation

        IEnumerable<ICharacterModifyAction> ICharacterModifyAction.Handle(CharacterEntity context)
        {
            var suitableItems = context.Items.ReadableItems.Where(i => i.item.UseTask != null);

            var choosenItem = suitableItems.ToList().RandomChoice(R.game.regime.GetLogicRandom());
			
            if (choosenItem == null)
                yield break;
		
            context.Items.UseItems(choosenItem, context);
        }

        #endregion


    }
}
