/*
 * Fades the character in or out over the configured time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Balance
{
	public class ShowHideCharacter : ICharacterModifyAction
	{
		public ShowHideCharacter()
		{
		}

		public bool show;

		public float time;

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			// show picks the direction, and time is passed as the fade duration.
			context.Instance.SetVisibleByFade(this.show, this.time);
			yield break;
		}
	}
}
