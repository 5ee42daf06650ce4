/*
 * Story action that stores the mute flag in GamePanel and, only while the scheduler is not
 * stopped, applies it to MusicManager. It skips the base anomaly change.
 */
using UnityEngine;

public class MuteMusic : IStoryEventAction
{
	[SerializeField]
	private bool mute;

	public override void Apply(IGameSessionEnvironment env)
	{
		if (!R.game.scheduler.IsStopped())
		{
			MusicManager.Instance.Mute = mute;
		}
		SceneObj<GamePanel>.SceneInstance.oldMuteMusic = mute;
	}
}
