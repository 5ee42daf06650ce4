/*
 * Runs the game clock and update loop. Init picks a time source (level time offline, Photon time
 * online), registers this object as env.gameTime and schedules the world and story. StartTimer
 * then invokes UpdateTime repeatedly at updateRateSec. Each tick advances InGameTime from the real
 * elapsed time minus paused time and passes the delta to the scheduled objects, ProgressActions
 * and post-update objects, or calls only HandleDayChange when the in-game day changes. Stop and
 * Continue go through a ZeroCounterTrigger whose callback sets Time.timeScale to 0 when it reports
 * active and 1 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Balance;
using UnityEngine;
using UnityEngine.UI;

public class TimeController : MonoBehaviour, IGameTime, IGameTimeScheduler
{
	class Log : LogModule<LogModuleConfigs.Global> { }

	/// <summary>
	/// Added to the Photon time once it falls below the start time, treating the clock as having
	/// wrapped.
	/// </summary>
	public const double MaxServerTimeValue = 4294967.295;
	protected IGameSessionEnvironment env;
	private readonly List<IUpdatable> objects = new List<IUpdatable>();
	private readonly List<IUpdatable> postUpdate = new List<IUpdatable>();
	private ZeroCounterTrigger counter;
	private double startTime;
	private double timeInPause;
	/// <summary>
	/// Starting at double.MinValue keeps the wrap check from firing before Init reads "ST".
	/// </summary>
	private double elapsedTimeWhenStarted = double.MinValue;
	private Func<double> getCurrentTime;
	private bool IsUpdateTimeInvoked;
	private double elapsedTime;
	private int currentTick;

	public System.TimeSpan InGameTime { get; private set; }

	public double TimeSinceStartInSec
	{
		get
		{
			// Offline, Init with timeSinceStart 30 at an elapsedTime of 5 sets startTime to −25,
			// so this reads 30 at once.
			return elapsedTime - startTime;
		}
	}

	public void ScaleTime(float scale)
	{
		// While stopped, scale requests are dropped so the counter's timeScale stays.
		if (IsStopped())
		{
			return;
		}

		Time.timeScale = scale;
	}

	public void UpdatePauseTime(double pauseTime)
	{
		timeInPause = pauseTime;
	}

	public void Init(GameSessionEnvironment env, double timeSinceStart)
	{
		this.env = env;
		getCurrentTime = () =>
		{
			return Time.timeSinceLevelLoad;
		};
		if (env.IsMultiplayer)
		{
			Log.i("Set multiplayer time");
			getCurrentTime = () =>
			{
				var time = PhotonNetwork.time;
				if (time < elapsedTimeWhenStarted)
					return time + MaxServerTimeValue;

				return time;
			};
		}

		TimeManager.GameTime = getCurrentTime;

		env.gameTime = this;
		counter = new ZeroCounterTrigger((active) =>
		{
			Time.timeScale = active ? 0f : 1f;
		});
		// Offline, StartTimer runs first so that elapsedTime holds the current time before
		// startTime is derived. Online, StartTimer is not called here, and the start values come
		// from the room properties "TP", "ST" and "TSS", each 0 when missing.
		if (!env.IsMultiplayer)
		{
			StartTimer();
			startTime = elapsedTime - timeSinceStart;
		}
		else
		{
			timeInPause = PhotonUtils.GetProperty(PhotonNetwork.room, "TP", 0d);
			elapsedTimeWhenStarted = PhotonUtils.GetProperty(PhotonNetwork.room, "ST", 0d);
			startTime = elapsedTimeWhenStarted - PhotonUtils.GetProperty(PhotonNetwork.room, "TSS", 0d);
		}
		Schedule(env.world);
		Schedule(env.story as IUpdatable);
	}

	public void StartTimer()
	{
		// The guard keeps repeated calls from stacking InvokeRepeating.
		if (!IsUpdateTimeInvoked)
		{
			IsUpdateTimeInvoked = true;
			elapsedTime = getCurrentTime();
			InvokeRepeating("UpdateTime", 0, B.gameSettings.updateRateSec);
			Log.i("[START TIMER] start time: {0} elapsed {1} inPause {2} whenStarted {3}", startTime, elapsedTime, timeInPause, elapsedTimeWhenStarted);
		}
	}

	public void Schedule(IUpdatable obj)
	{
		objects.Add(obj);
	}

	public void Unschedule(IUpdatable obj)
	{
		objects.Remove(obj);
	}

	public void SchedulePostUpdate(IUpdatable obj)
	{
		postUpdate.Add(obj);
	}

	public void UnschedulePostUpdate(IUpdatable obj)
	{
		postUpdate.Remove(obj);
	}

	public void Stop()
	{
		var counterOld = counter.State;
		// Each Stop raises the counter by one and needs a matching Continue.
		counter++;
		Log.i("Sheduler.Stop counter: old=" + counterOld + " new=" + counter.State);
		Log.i("[STOP TIMER] start time: {0} elapsed {1} inPause {2} whenStarted {3}", startTime, elapsedTime, timeInPause, elapsedTimeWhenStarted);
	}

	public void Continue()
	{
		int counterOld = counter.State;
		counter--;
		Log.i("Sheduler.Continue counter: old=" + counterOld + " new=" + counter.State);
		Log.i("[CONTINUE TIMER] start time: {0} elapsed {1} inPause {2} whenStarted {3}", startTime, elapsedTime, timeInPause, elapsedTimeWhenStarted);
	}

	public bool IsStopped()
	{
		// Before Init, counter is null, so this returns false.
		return counter != null && counter;
	}

	private void UpdateTime()
	{
		// targetTick is one above currentTick, so the loop body runs once per call.
		var targetTick = currentTick + 1;
		var newtime = getCurrentTime();
		while (targetTick > currentTick)
		{
			currentTick++;
			// A previous tick at time 10 with pause 0.5 stored 9.5; a tick at 11 with the same
			// pause gives 1.0, or 0.7 if the pause grew to 0.8. A negative delta ends the call
			// with currentTick already advanced.
			var deltaTime = newtime - elapsedTime - timeInPause;
			if (deltaTime < 0)
			{
				return;
			}
			// In multiplayer, a delta above maxDeltaTimeForMultiplyer is optionally logged and
			// optionally clamped to that maximum.
			if (MainMenuScene.MultiplayerSelected && deltaTime > B.gameSettings.networkSettings.maxDeltaTimeForMultiplyer)
			{
				if (B.gameSettings.networkSettings.logErrorIfOverflowMaxDeltaTime)
				{
					Log.w("Max delat time overflow {0}. Current time {1}. Elapsed time {2}. TimeInPause {3}. StartTime {4}", deltaTime, newtime, elapsedTime, timeInPause, startTime);
				}
				if (B.gameSettings.networkSettings.clampMaxDeltaTime)
				{
					deltaTime = B.gameSettings.networkSettings.maxDeltaTimeForMultiplyer;
				}
			}


			int curDay = (int)InGameTime.TotalDays;
			if (MainMenuScene.MultiplayerSelected)
			{
				elapsedTime = newtime - timeInPause;
				// Multiplayer sets InGameTime from the start time rather than summing deltas.
				// Seconds × timeScale × 1000 gives milliseconds, and × 10000 gives TimeSpan ticks;
				// 1.5 s at timeScale 60 gives 90000 ms.
				InGameTime = new System.TimeSpan((long)(TimeSinceStartInSec * B.gameSettings.timeScale * 1000) * 10000);
			}
			else
			{
				InGameTime += new System.TimeSpan((long)(deltaTime * B.gameSettings.timeScale * 1000) * 10000);
                elapsedTime = newtime - timeInPause;
			}

			// A tick that crosses a day boundary only calls HandleDayChange, so the scheduled
			// objects do not receive that tick's delta.
			if (curDay != (int)InGameTime.TotalDays)
			{
				HandleDayChange();
			}
			else
			{
				// Copying lets objects Schedule or Unschedule during their own UpdateTime without
				// changing this tick's iteration.
				var copyOfObjects = objects.ToArray();
				for (int i = 0; i < copyOfObjects.Length; i++)
				{
					var iface = copyOfObjects[i];
					iface.UpdateTime(deltaTime);
				}
                env.ProgressActions.OnUpdateTime();


				var copyOfPostUpdate = postUpdate.ToArray();
				for (int i = 0; i < copyOfPostUpdate.Length; i++)
				{
					var iface = copyOfPostUpdate[i];
					iface.UpdateTime(deltaTime);
				}
			}
		}
	}

	private void HandleDayChange()
	{
        env.ProgressActions.OnDayChanged();
	}
}
