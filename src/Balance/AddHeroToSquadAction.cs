/*
 * Task action that puts the holder's character into the squad and adds its icon to the inventory
 * window. Items it carried beforehand are shown afterwards in a found-loot tooltip, but only if
 * its item container is not the squad's shared one.
 */
using System.Collections.Generic;
using FullInspector;
using UniLinq;

namespace Balance {
	public class AddHeroToSquadAction : ITaskAction {
		public void Action(ITaskHolder taskHodler) {
			var heroEntity = (CharacterEntity)taskHodler;
			var hero = (Hero)heroEntity.Instance;
			var itemsOld = new List<ItemInstance>();
			if (hero.Entity.Items != null && hero.Entity.Items != R.game.world.squad.Items) {
				itemsOld = hero.Entity.Items.ReadableItems.ToList();
			}
			LogModule<LogModuleConfigs.Global>.i("Call AddHeroToSquad {0}", hero.Entity.name);
			hero.AddHeroToSquad();
			LogModule<LogModuleConfigs.Global>.i("Call AddHeroIconInventory {0}", hero.Entity.name);
			SceneObj<GamePanel>.SceneInstance.inventoryWindow.AddHeroIconInventory(hero);
			if (hero.Entity.Items != null && itemsOld.Count > 0) {
				FindLootTooltip.ShowTooltip(hero.Entity, itemsOld);
			}
		}
	}
}
