/*
 * Story action that picks between action and idle music. Action music plays when the squad holds
 * any non-hero characters, when any hero in the squad has health below healthValue, or when the
 * zone's blocker is in state "CanBeOpened". Otherwise idle music plays. It skips the base anomaly
 * change.
 */
using System.Linq;
using UnityEngine;

public class PlayMusic : IStoryEventAction
{
	[SerializeField]
	private double healthValue;

	public override void Apply(IGameSessionEnvironment env)
	{
		// Despite its name, empty is true when the squad holds at least one non-hero character.
		bool empty = R.game.world.squad.CharactersExceptHeroes.Count > 0;

		bool lessThanValue = R.game.world.squad.Heroes.Any(character => character.Instance.Entity.stats[Balance.StatType.Health].value < this.healthValue && character.Instance.Entity.IsInSquad);

		// SingleOrDefault gives null when there are no blockers and throws when there is more than
		// one.
		PropsEntity gate = R.game.world.CurrentZone.Blockers.SingleOrDefault();
		bool gateIsOpen = false;
		if (gate != null)
		{
			GameObjectStateController stateController = gate.InstanceGameObject.GetComponent<GameObjectStateController>();
			gateIsOpen = stateController != null && stateController.CurrentState.Name == "CanBeOpened";
		}

		if (empty || lessThanValue || gateIsOpen)
		{
			MusicManager.Instance.PlayActionMusic(false, false);
		}
		else
		{
			MusicManager.Instance.PlayIdleMusic(false);
		}
	}
}
