/*
 * Session-wide holder for progress actions, the time source, story, world and multiplayer flag. It
 * reaches the squad through the world and forwards time queries to the assigned game-time object.
 */
using UnityEngine;
using System;
using Balance;
using FullInspector;

public class GameSessionEnvironment : IGameSessionEnvironment, IGameTime
{
	public Balance.ProgressActions ProgressActions { get; set; }
	public IGameTime gameTime { get; set; }
	public IStory story { get; set; }
	public Squad squad { get { return world.squad; } }
	public ArcticBaseEntity world { get; set; }
	public bool IsMultiplayer { get; set; }

	public TimeSpan InGameTime { get { return gameTime.InGameTime; } }

	public double TimeSinceStartInSec
	{
		get
		{
			// Before gameTime is assigned, this returns 0 and logs an error with the current time
			// scale instead of throwing.
			if (gameTime == null)
			{
				LogModule<LogModuleConfigs.Global>.e("Request TimeSinceStartInSec, but gameTime currently is not initialized. Current TimeScale: {0}", Time.timeScale.ToString());
				return 0d;
			}

			return gameTime.TimeSinceStartInSec;
		}
	}
}
