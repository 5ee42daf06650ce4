/*
 * Singleton that starts tutorials as start windows. ShowStartWindow checks that the app is
 * initialized, that no tutorial is running and that one is available. It then runs the first
 * available tutorial whose UI conditions all hold as a coroutine, and returns a handle that
 * reports active while it runs. PlayTutorial plays the tutorial's actions one after another
 * through the action players created in Start.
 */
using System.Collections;
using System.Collections.Generic;
using StartWindows;
using Balance.TutorialUIConditions;
using UnityEngine;

public class TutorialController : SingletonComponent<TutorialController>, IStartWindowProvider
{
	class Log : LogModule<LogModuleConfigs.Tutorial>
	{

	}

	/// <summary>
	/// Holds no state; IsActive reads the singleton, so any handle reports whichever tutorial is
	/// current.
	/// </summary>
	public class TutorialStartWindowHandle : IStartWindowHandle
	{
		public bool IsActive()
		{
			return Instance.IsTutorialActive;
		}
	}

    public bool IsTutorialActive { get { return currentTutorial != null; } }
	
	IEnumerable<TutorialInstance> availableTutorials
	{ 
		get {
			Log.TODO("Get avialable tutorials from profile");
			yield break;
		}
	}

	IEnumerable<TutorialInstance> notCompletedTutorials
	{
		get {
			Log.TODO("Get not completed tutorials from profile");
			yield break;
		}
	}

	bool hasAvailableTutorial
	{
		get {
			Log.TODO("Get HasAvailableTutorial tutorials from profile");
			return false;
		}
	}

	TutorialInstance currentTutorial = null;

	protected override void AwakeSingleton()
	{
	}

	[SerializeField]
	protected TutorialActionPlayers tutorialActionPlayersPrefab;
	TutorialActionPlayers tutorialActionPlayers;

	void Start()
	{
		tutorialActionPlayers = Scene.Instantiate(tutorialActionPlayersPrefab);
		tutorialActionPlayers.gameObject.SetParent(this.gameObject);
	}

	public IStartWindowHandle ShowStartWindow(StartWindowLocation location)
	{
		if(!GameApp.Instance.IsInitialized)
		{
			return null;
		}

		if (!hasAvailableTutorial)
		{
			return null;
		}

		if (IsTutorialActive) 
		{
			// already active
			return null;
		}

		foreach (var tutorial in availableTutorials) {
			if(!IsUIConditionsMet(tutorial))
			{
				continue;
			}

			StartCoroutine(PlayTutorial(tutorial));

			return new TutorialStartWindowHandle();
		}
			
		return null;
	}

    /// <summary>
    /// All non-null conditions must be met; a null list and null entries are ignored, so a tutorial
    /// without conditions always passes.
    /// </summary>
    bool IsUIConditionsMet(TutorialInstance tutorial)
    {
        if(tutorial.tutorial.uiConditions == null)
        {
            return true;
        }

        foreach(var c in tutorial.tutorial.uiConditions)
        {
            if(c == null)
            {
                continue;
            }

            var condition = c;

            if (!condition.IsMet)
            {
                return false;
            }
        }

        return true;
    }

	private IEnumerator PlayTutorial (TutorialInstance tutorial)
	{
		currentTutorial = tutorial;
		var skipTutorial = false;
		// в чит режиме поддерживаем выбор туториалов
		if (CheatManager.Enabled)
		{
			foreach (var tutorialSettings in B.gameSettings.tutorialSettings.tutorials)
			{
				if (tutorialSettings.tutorial == currentTutorial.tutorial)
				{
					// In cheat mode, a tutorial disabled in the settings list skips its actions
					// but still runs the rest of the coroutine.
					skipTutorial = ! tutorialSettings.enabled;
					break;
				}
			}
		}

        if(!skipTutorial && tutorial.tutorial.actions != null)
		{
			foreach (var action in tutorial.tutorial.actions)
			{
                // Each action's coroutine finishes before the next one starts.
                yield return StartCoroutine (tutorialActionPlayers.Play (tutorial, action));
			}
		}

		if (UnityEngine.Debug.isDebugBuild && tutorial.tutorial.debug)
		{
			// Debug tutorials in development builds never finish, so currentTutorial stays set and
			// no other tutorial can start.
			while (true)
			{
				yield return null;
			}
		}

		currentTutorial = null;

		if (MarkAllTutorialsCompleted && CheatManager.Enabled)
		{
			foreach (var notCompletedTutorial in notCompletedTutorials)
			{
			}
		}
	}

	public bool MarkAllTutorialsCompleted { get; set; }
}
