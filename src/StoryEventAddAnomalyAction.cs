using Balance;
using System.Linq;
using UnityEngine;

/// <summary>
/// Makes an anomaly appear in the world a few steps away from the squad's first hero.
/// </summary>
public class StoryEventAddAnomalyAction : IStoryEventAction
{
	[SerializeField]
	private CharacterDescription anomalyDescription;

	[SerializeField]
	private float distance;

	public override void Apply(IGameSessionEnvironment env)
	{
		base.Apply(env);

		var hero = env.world.squad.Heroes.First();
		R.game.regime.CharacterInstantiate(anomalyDescription, hero.InstancePos + Vector3.right * distance);
	}
}
