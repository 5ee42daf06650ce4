/*
 * Plays the startup splashes before revealing NextScene. Awake sets Shown and hides everything,
 * then Start begins the chain. Each ShowNextScreen call hides the previous screen, applies its
 * mute flag and fades in the next; FadeOutScreen schedules the next advance. After the last
 * screen, a first launch opens the brightness menu before Close. Close enables NextScene, switches
 * the music and destroys this object.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FullInspector;
using UnityEngine;

public class LogoScene : BaseBehavior
{
	public class SplashSettings
	{
		public GameObject Splash;

		public bool Disabled;

		public float FadeInTime = 1f;

		public bool FadeOut = true;

		public bool NextByClickOnly;

		public bool Mute;

		[InspectorShowIf("FadeOut")]
		public float FadeOutTime = 1f;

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
				LogoScene componentInParent = Splash.GetComponentInParent<LogoScene>();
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

	/// <summary>
	/// LogoProxy assigns this after Instantiate returns, which is after Awake has run, so Awake's
	/// null check covers that path.
	/// </summary>
	[SerializeField]
	public GameObject NextScene;

	[SerializeField]
	private List<SplashSettings> Splashes;

	[SerializeField]
	private BrightnessMenu BrightnessSettings;

	[SerializeField]
	private AudioClip changeMusic;

	private int CurrentScreen = -1;

	/// <summary>
	/// Static, so it outlives this object and tells LogoProxy not to spawn the logos again.
	/// </summary>
	public static bool Shown { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		base.transform.Find("UIMovie").GetComponent<Canvas>().worldCamera = Camera.main;
		Shown = true;
		if (NextScene != null)
		{
			NextScene.SetActive(false);
		}
		foreach (SplashSettings splash in Splashes)
		{
			if (splash.Splash)
			{
				splash.Splash.DOFade(0f, 0f);
				splash.Splash.SetActive(false);
			}
		}
		Splashes.RemoveAll((SplashSettings s) => s.Disabled || !s.Splash);
	}

	private void Start()
	{
		ShowNextScreen();
	}

	public void ShowNextScreen()
	{
		// Cancelling every pending Invoke stops a key-press skip and a running timer from both
		// advancing the index.
		CancelInvoke();
		if (CurrentScreen >= 0 && CurrentScreen < Splashes.Count)
		{
			Splashes[CurrentScreen].Splash.SetActive(false);
		}
		CurrentScreen++;
		if (CurrentScreen >= 0 && CurrentScreen < Splashes.Count)
		{
			if (SingletonComponent<MusicManager>.Instance != null)
			{
				// Each screen applies its own Mute flag, so a later unmuted screen turns the music
				// back on.
				SingletonComponent<MusicManager>.Instance.Mute = Splashes[CurrentScreen].Mute;
			}
			Splashes[CurrentScreen].Splash.SetActive(true);
			FadeIn();
			float nextDelay = Splashes[CurrentScreen].FadeInTime;
			Splashes[CurrentScreen].OnFinish(delegate
			{
				Invoke("FadeOutScreen", nextDelay);
			});
		}
		// Only the step onto Splashes.Count reaches closing. With 3 splashes, the call that makes
		// CurrentScreen 3 closes, and later calls return here.
		if (CurrentScreen != Splashes.Count)
		{
			return;
		}
		if (PlayerProfile.FirstLaunch)
		{
			// On a first launch, Close waits until the brightness menu closes.
			BrightnessMenu brightnessMenu = UnityEngine.Object.Instantiate(BrightnessSettings);
			brightnessMenu.onClose = new Action(Close);
		}
		else
		{
			Close();
		}
	}

	private void Close()
	{
		NextScene.SetActive(true);
		if (SingletonComponent<MusicManager>.Instance != null)
		{
			SingletonComponent<MusicManager>.Instance.SetActionMusic(changeMusic);
			SingletonComponent<MusicManager>.Instance.PlayActionMusic(forcePlay: true, forceLoop: true);
		}
		UnityEngine.Object.Destroy(base.gameObject);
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
		if (CurrentScreen >= 0 && CurrentScreen < Splashes.Count)
		{
			if (Splashes[CurrentScreen].FadeOut)
			{
				Splashes[CurrentScreen].Splash.DOFade(0f, Splashes[CurrentScreen].FadeOutTime);
			}
			if (!Splashes[CurrentScreen].NextByClickOnly || !Splashes[CurrentScreen].Skipable)
			{
				Invoke("ShowNextScreen", Splashes[CurrentScreen].FadeOutTime);
			}
		}
	}

	private void Update()
	{
		// Any key or mouse press skips a skippable screen. This reacts on press, whereas
		// EndGameLogo reacts on release.
		if ((Input.anyKeyDown || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) && CurrentScreen >= 0 && CurrentScreen < Splashes.Count && Splashes[CurrentScreen].Skipable)
		{
			ShowNextScreen();
		}
	}
}
