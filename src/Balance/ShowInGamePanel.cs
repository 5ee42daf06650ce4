/*
 * Shows the configured modal on the game panel. In single player it always shows; in multiplayer
 * it shows only when the character's local-player status equals forLocalPlayer, so false shows it
 * only for characters that are not controlled locally.
 */
using System.Collections.Generic;
using FullInspector;

namespace Balance
{
	[InspectorDropdownName ("ShowInGamePanel")]
	public class ShowInGamePanel : ICharacterModifyAction
	{
		[UnityEngine.SerializeField]
		private AssetRef<ControlModal> prefab;

		[UnityEngine.SerializeField]
		private bool forLocalPlayer;

		public ShowInGamePanel ()
		{
		}

		public IEnumerable<ICharacterModifyAction> Handle (CharacterEntity context)
		{
			if (!R.game.IsMultiPlayer || context.Instance.IsLocalPlayer == forLocalPlayer)
				GamePanel.SceneInstance.ShowGraphic (prefab.asset);
			yield break;
		}
	}
}
