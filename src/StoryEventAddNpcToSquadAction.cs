/*
 * Story action that applies the base anomaly change, then adds to the squad the first world NPC
 * whose Description equals npcDescription; First throws if none matches.
 */
using Balance;
using System.Linq;
using UnityEngine;

public class StoryEventAddNpcToSquadAction : IStoryEventAction
{
	[SerializeField]
	private CharacterDescription npcDescription;

	public override void Apply(IGameSessionEnvironment env)
	{
		base.Apply(env);

		env.world.squad.AddCharacter(env.world.Npcs.First(x => x.Description == npcDescription));
	}
}
