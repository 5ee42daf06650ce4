/*
 * Removes items from the character in one of three modes, checked in this order: all items, one
 * random item moved to the hero's pouch, or a fixed list. The two private flags only drive
 * inspector visibility.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

namespace Balance
{
	public class RemoveItemsAction : ICharacterModifyAction
	{
		public RemoveItemsAction()
		{
		}

		[InspectorHideIf("random")]
		[SerializeField]
		private bool removeAll;

		[SerializeField]
		[InspectorHideIf("removeAll")]
		private bool random;

		/// <summary>
		/// Yielded only when the random mode actually moved an item.
		/// </summary>
		[InspectorShowIf("ShowOnRemoveAction")]
		[SerializeField]
		private ICharacterModifyAction onRemoveAction;

		/// <summary>
		/// Passed to the random pick as the items it must not choose.
		/// </summary>
		[SerializeField]
		[InspectorShowIf("ShowOnRemoveAction")]
		private Item[] exceptItems;

		[SerializeField]
		[InspectorHideIf("HideItems")]
		private ItemInstance[] items;

		private bool HideItems {
			get { return this.removeAll || this.random; }
		}

		private bool ShowOnRemoveAction {
			get { return this.random && !this.removeAll; }
		}

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			if (this.removeAll) {
				context.Items.RemoveAll();
			} else if (this.random) {
                // Random removal is skipped while a zone transition is pending.
                if(!SceneObj<GamePanel>.SceneInstance.NextZoneTransition)
                {
                    if (RemoveRandomItems(context))
                    {
                        yield return onRemoveAction;
                    }
                }
			} else {
				context.Items.RemoveItems(this.items);
			}

			yield break;
		}

		/// <summary>
		/// Returns false when no eligible item exists. The cast requires the character to be a
		/// Hero.
		/// </summary>
		private bool RemoveRandomItems(CharacterEntity context)
		{
			var randomItem = context.Items.GetRandomItem(this.exceptItems);

			if (randomItem == null) {
				return false;
			}

			var itemsPool = ((Hero)context.Instance).ItemsPool;
			ItemsPoolComponent.PutInPouch(itemsPool, randomItem, false);

			return true;
		}
	}
}
