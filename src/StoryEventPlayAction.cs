using Balance;
using UnityEngine;

/// <summary>
/// Plays a story event in the world: makes its player from the prefab, which attaches itself and
/// plays on start.
/// </summary>
public class StoryEventPlayAction : IStoryEventAction
{
	[SerializeField]
	private AssetRef<StoryEventPlayerBase> player;

	public override void Apply(IGameSessionEnvironment env)
	{
		base.Apply(env);

		Object.Instantiate(player.asset);
	}
}
