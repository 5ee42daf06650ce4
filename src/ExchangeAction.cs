/*
 * Moves every readable item from the active task holder's item pool into the hero's pool, then
 * removes the holder's exchange pool.
 */
using Balance;
using UnityEngine;
using System.Collections.Generic;

public class ExchangeAction : ICharacterModifyAction
{
    public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
    {
        var ae = context.ActiveTask.TaskHolder;
        // Any holder that isn't a PropsEntity is cast to CharacterEntity, and the context itself
        // must be a Hero.
        MonoBehaviour ob = (ae is PropsEntity) ? ((PropsEntity)ae).Instance : ((CharacterEntity)ae).Instance;
        var secondPool = ob.GetComponent<ItemsPoolComponent>();
        var hero = (Hero)context.Instance;
        foreach (var item in secondPool.Pool.ReadableItems)
        {
            var it = item;
            hero.ItemsPool.Pool.AddItems(it, true);
        }
        secondPool.RemoveExchangePool();
        yield break;
    }
}
