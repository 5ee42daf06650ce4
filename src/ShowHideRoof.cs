/*
 * Story action that sets IsAvailable to the hide flag on each room the selector picks from all
 * rooms; it skips the base anomaly change.
 */
using UnityEngine;

public class ShowHideRoof : IStoryEventAction
{
	[SerializeField]
	private IRoomSelector rooms;

	[SerializeField]
	private bool hide;

	public override void Apply(IGameSessionEnvironment env)
	{
		rooms.GetRooms(env.world.AllRooms).ForEach(r => r.IsAvailable = hide);
	}
}
