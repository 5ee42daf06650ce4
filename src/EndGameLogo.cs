/*
 * Plays the end-of-game splashes, then the credits, then loads the main menu. Awake clears the
 * world, mutes audio, disables input, hides every splash, drops disabled or empty entries and
 * starts the chain. Invoke timers between ShowNextScreen and FadeOutScreen advance CurrentScreen,
 * and Update can skip a skippable screen. Past the last splash the credits are spawned, and once
 * that object is destroyed Update calls Close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DG.Tweening;
using FullInspector;
using HighlightingSystem;
using LogModuleConfigs;
using UnityEngine;
using UnityEngine.SceneManagement;
using Balance;

public class EndGameLogo : BaseBehavior
{
	public class SplashSettings
	{
		public GameObject Splash;

		public bool Disabled;

		public float FadeInTime = 1f;

		public bool FadeOut = true;

		public bool DisableOnFinish;

		[InspectorShowIf("DisableOnFinish")]
		public bool DisableDellay;

		[InspectorShowIf("DisableDellay")]
		public float DisableDellayTime;

		public bool NextByClickOnly;

		public bool Mute;

		[InspectorShowIf("FadeOut")]
		public float FadeOutTime = 1f;

		public bool ParallelWithDelay;

		[InspectorShowIf("ParallelWithDelay")]
		public float AppearDelayTime;

		public bool Skipable = true;

		public virtual void OnFinish(Action action)
		{
			if (action != null)
			{
				action();
			}
		}

		[InspectorButton]
		public void Activate()
		{
			if (Splash)
			{
				EndGameLogo componentInParent = Splash.GetComponentInParent<EndGameLogo>();
				if (componentInParent)
				{
					foreach (SplashSettings splash in componentInParent.Splashes)
					{
						if (splash.Splash)
						{
							splash.Splash.SetActive(splash.Splash == Splash);
						}
					}
				}
			}
		}
	}

	public class SplashSettingsMovie : SplashSettings
	{
		/// <summary>
		/// Waits for the movie component's end event before running the continuation. Listeners are
		/// replaced rather than added, so only one callback is pending. Without the component it
		/// runs the continuation at once.
		/// </summary>
		public override void OnFinish(Action action)
		{
			if (action != null)
			{
				MovieTexturePlayOnEnable component = Splash.GetComponent<MovieTexturePlayOnEnable>();
				if (component)
				{
					component.OnMovieEnd.RemoveAllListeners();
					component.OnMovieEnd.AddListener(delegate
					{
						action();
					});
				}
				else
				{
					action();
				}
			}
		}
	}

	[SerializeField]
	private GameObject creditsPrefab;

	[SerializeField]
	private GameObject UIImage;

	[SerializeField]
	private GameObject UIMovie;

	[SerializeField]
	private GameObject UIText;

	[SerializeField]
	private GameObject splashAfterCredits;

	[SerializeField]
	private List<SplashSettings> Splashes;

	private GameObject credits;

	/// <summary>
	/// A value of -1 means nothing is shown yet, and Splashes.Count means the credits are up.
	/// </summary>
	private int CurrentScreen = -1;

	private bool shownCredits;

	/// <summary>
	/// Saved for the delayed DisableSplash call, because CurrentScreen has moved on by the time it
	/// fires.
	/// </summary>
	private int CurrentScreenDellay = -1;

	private bool AwakeLogo;

	private void Awake()
	{
		GameSessionControllersAggregator.ClearWorld(false);
		HeroDestinationMarker heroDestinationMarker = UnityEngine.Object.FindObjectOfType<HeroDestinationMarker>();
		if (heroDestinationMarker != null)
		{
			heroDestinationMarker.SetActive(false);
		}
		AwakeLogo = false;
		// Uses the first entry's fade-in time, read before disabled entries are removed.
		Invoke("HideUiInterface", Splashes[0].FadeInTime);
		SceneObj<GamePanel>.SceneInstance.MuteGameSounds(isMute: true, 0f);
		SingletonComponent<MusicManager>.Instance.Mute = true;
		InputController inputController = UnityEngine.Object.FindObjectOfType<InputController>();
		if (inputController)
		{
			inputController.enabled = false;
			LogModule<Global>.i("Disable InputController");
		}
		foreach (SplashSettings splash in Splashes)
		{
			if (splash.Splash)
			{
				splash.Splash.DOFade(0f, 0f);
				splash.Splash.SetActive(false);
			}
		}
		// Disabled entries are removed after the loop, so they are still hidden but never shown.
		Splashes.RemoveAll((SplashSettings s) => s.Disabled || !s.Splash);
		ShowNextScreen();
	}

	public void HideUiInterface()
	{
		GetComponentInParent<HighlightingRenderer>().enabled = false;
		B.gameSettings.cheats.softGodMode = true;
		SceneObj<GamePanel>.SceneInstance.HideUiInterface();
	}

	public void DisableSplash()
	{
		Splashes[CurrentScreenDellay].Splash.SetActive(false);
	}

	public void ShowNextScreen()
	{
		// From the second call on, pending timers are cancelled so a skip and a timer cannot both
		// advance the index.
		if (AwakeLogo)
		{
			CancelInvoke("FadeOutScreen");
			CancelInvoke("ShowNextScreen");
			UIMovie.SetActive(true);
			UIImage.GetComponent<Canvas>().sortingOrder = 0;
			UIText.GetComponent<Canvas>().sortingOrder = 0;
			ReadOnlyCollection<CharacterEntity> characters = R.game.world.squad.Characters;
			if (characters != null)
			{
				foreach (CharacterEntity item in characters)
				{
					item.cameraEffect.Enable = false;
				}
			}
		}
		else
		{
			AwakeLogo = true;
		}
		// The finished screen is hidden only with DisableOnFinish; otherwise it stays active
		// behind the next one.
		if (CurrentScreen >= 0 && CurrentScreen < Splashes.Count && Splashes[CurrentScreen].DisableOnFinish)
		{
			if (Splashes[CurrentScreen].DisableDellay)
			{
				CurrentScreenDellay = CurrentScreen;
				Invoke("DisableSplash", Splashes[CurrentScreen].DisableDellayTime);
			}
			else
			{
				Splashes[CurrentScreen].Splash.SetActive(false);
			}
		}
		CurrentScreen++;
		if (CurrentScreen >= 0 && CurrentScreen < Splashes.Count)
		{
			Splashes[CurrentScreen].Splash.SetActive(true);
			FadeIn();
			// The fade-out timer starts only when OnFinish calls back, so a movie splash waits for
			// its movie end plus its fade-in time.
			float nextDelay = Splashes[CurrentScreen].FadeInTime;
			Splashes[CurrentScreen].OnFinish(delegate
			{
				Invoke("FadeOutScreen", nextDelay);
			});
		}
		if (CurrentScreen == Splashes.Count)
		{
			ShowCredits();
		}
		// A ParallelWithDelay successor appears after its AppearDelayTime instead of after
		// fade-out. For example, 0.5 makes it overlap the current screen after half a second.
		if (CurrentScreen + 1 < Splashes.Count && Splashes[CurrentScreen + 1].ParallelWithDelay)
		{
			Invoke("ShowNextScreen", Splashes[CurrentScreen + 1].AppearDelayTime);
		}
	}

	private void Close()
	{
		B.gameSettings.cheats.softGodMode = false;
		SceneObj<GamePanel>.SceneInstance.MuteGameSounds(isMute: false, 1f);
		UnityEngine.Object.Destroy(base.gameObject, 2f);
		SceneManager.LoadScene("MainMenuScene");
	}

	private void FadeIn()
	{
		if (CurrentScreen >= 0 && CurrentScreen < Splashes.Count)
		{
			Splashes[CurrentScreen].Splash.DOFade(1f, Splashes[CurrentScreen].FadeInTime);
		}
	}

	private void FadeOutScreen()
	{
		if (CurrentScreen < 0 || CurrentScreen >= Splashes.Count)
		{
			return;
		}
		if (Splashes[CurrentScreen].FadeOut)
		{
			Splashes[CurrentScreen].Splash.DOFade(0f, Splashes[CurrentScreen].FadeOutTime);
		}
		// Auto-advance is skipped only for a click-only screen that is also skippable, because
		// Update can advance only skippable screens.
		if (!Splashes[CurrentScreen].NextByClickOnly || !Splashes[CurrentScreen].Skipable)
		{
			Invoke("ShowNextScreen", Splashes[CurrentScreen].FadeOutTime);
		}
	}

	private void ShowCredits()
	{
		if (UIText != null)
		{
			UIText.SetActive(false);
		}
		if (splashAfterCredits != null)
		{
			splashAfterCredits.SetActive(true);
		}
		credits = UnityEngine.Object.Instantiate(creditsPrefab);
		SingletonComponent<MusicManager>.Instance.Mute = false;
		GameObject gameObject = GameObject.Find("Music2");
		if (gameObject != null)
		{
			gameObject.SetActive(false);
			gameObject.SetActive(true);
		}
		shownCredits = true;
	}

	private void Update()
	{
		if ((Input.GetKeyUp(KeyCode.Escape) || Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)) && !shownCredits && CurrentScreen >= 0 && CurrentScreen < Splashes.Count && Splashes[CurrentScreen].Skipable)
		{
			ShowNextScreen();
		}
		// Close runs once the spawned credits object has been destroyed.
		if (shownCredits && credits == null)
		{
			Close();
		}
	}
}
