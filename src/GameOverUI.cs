/*
 * Runs the game-over screen. On Start, it moves to an audio snapshot, clears the world outside the
 * tutorial, turns off the InputController and wires the New Game and Quit buttons, selecting the
 * first active one. Up/W and Down/S move the selection with wraparound, and Space or Return
 * presses the selected button. Either button unpauses once and plays a blizzard transition that
 * loads MainMenuScene after a delay, telling that scene whether to open character selection.
 */
using System.Collections;
using System.Collections.Generic;
using Balance;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverUI : MonoBehaviour
{
	[SerializeField]
	private AudioMixerSnapshot audioSnapshot;

	[SerializeField]
	private Image background;

	[SerializeField]
	private float audioTransitionTime = 0.5f;

	[SerializeField]
	private float TransitionTime = 2.0f;

	[SerializeField]
	private bool HideUI = true;

	[SerializeField]
	private ButtonWithBrackets newGameButton;

	[SerializeField]
	private ButtonWithBrackets quitButton;

	[SerializeField]
	private AudioClip clickSound;

	[SerializeField]
	private AudioClip selectSound;

	[SerializeField]
	private GameObject CharacterSelectionUI;

	[SerializeField]
	private GameObject ZoneTransitionBlizzard;

	private AsyncOperation operation;

	/// <summary>
	/// This latch lets only the first click, from either button, start a transition.
	/// </summary>
	private bool Clicked;

	[HideInInspector]
	public static bool active
	{
		// Searches the scene for a GameOverUI on every read and returns false when none exists.
		get
		{
			GameOverUI gameOverUI = FindObjectOfType<GameOverUI>();
			if (gameOverUI)
			{
				return gameOverUI.gameObject.activeInHierarchy;
			}
			return false;
		}
	}

	private List<ButtonWithBrackets> buttons { get; } = new List<ButtonWithBrackets>();


	public void MainMenu()
	{
		if (!Clicked)
		{
			Clicked = true;
			LogModule<LogModuleConfigs.Global>.i("Quit Button clicked in GameOverUI");
			GamePanel.SceneInstance.Pause(false);
			StartCoroutine(TransitionRoutine(toCharacterSelection: false));
		}
	}

	private void StartGame()
	{
		if (!Clicked)
		{
			Clicked = true;
			LogModule<LogModuleConfigs.Global>.i("New Game Button clicked in GameOverUI");
			GamePanel.SceneInstance.Pause(false);
			StartCoroutine(TransitionRoutine(toCharacterSelection: true));
		}
	}

	private void Start()
	{
		audioSnapshot.TransitionTo(audioTransitionTime);
		if (!R.game.world.IsInTutorial)
		{
			GameSessionControllersAggregator.ClearWorld();
		}
		InputController inputController = FindObjectOfType<InputController>();
		if (inputController)
		{
			inputController.enabled = false;
			LogModule<LogModuleConfigs.Global>.i("Disable InputController");
		}
		// In the tutorial, New Game is left out of the button list, so keyboard navigation reaches
		// only Quit.
		if (!R.game.world.IsInTutorial)
		{
			buttons.Add(newGameButton);
		}
		buttons.Add(quitButton);
		foreach (ButtonWithBrackets button in buttons)
		{
			button.Init(clickSound, selectSound, UnselectAll);
		}
		// In multiplayer, New Game stays in the list but is hidden instead of being wired to
		// StartGame.
		if (!R.game.world.IsInTutorial && !R.game.IsMultiPlayer)
		{
			newGameButton.Ctor(StartGame);
		}
		else
		{
			newGameButton.SetActive(false);
		}
		quitButton.Ctor(MainMenu);
		foreach (ButtonWithBrackets button2 in buttons)
		{
			if (button2.IsActive)
			{
				button2.Select();
				break;
			}
		}
	}

	private void OnEnable()
	{
		GameSessionControllersAggregator.Instance.Dungeon.SetActive(false);
		LogModule<LogModuleConfigs.Global>.i("GameOverUI shown");
	}

	private void SelectNext()
	{
		for (int i = 0; i < buttons.Count; i++)
		{
			if (buttons[i].IsSelect)
			{
				buttons[i].Select(select: false);
				// Selection wraps around: with two buttons, moving next from index 1 goes to (1 +
				// 1) % 2 = 0.
				buttons[(i + 1) % buttons.Count].Select();
				break;
			}
		}
	}

	private void SelectPrev()
	{
		for (int i = 0; i < buttons.Count; i++)
		{
			if (buttons[i].IsSelect)
			{
				buttons[i].Select(select: false);
				// Adding Count keeps the index non-negative: moving back from index 0 with two
				// buttons gives (0 - 1 + 2) % 2 = 1.
				buttons[(i - 1 + buttons.Count) % buttons.Count].Select();
				break;
			}
		}
	}

	private void UnselectAll()
	{
		foreach (ButtonWithBrackets button in buttons)
		{
			button.Select(select: false);
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
		{
			SelectPrev();
		}
		if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
		{
			SelectNext();
		}
		if (!Input.GetKeyDown(KeyCode.Space) && !Input.GetKeyDown(KeyCode.Return))
		{
			return;
		}
		foreach (ButtonWithBrackets button in buttons)
		{
			if (button.IsSelect)
			{
				button.OnClick();
				break;
			}
		}
	}

	private IEnumerator TransitionRoutine(bool toCharacterSelection)
	{
		GameSessionControllersAggregator.Instance.Dungeon.SetActive(true);
		// The canvas is hidden rather than deactivated, so this coroutine keeps running.
		if (HideUI)
		{
			GetComponent<Canvas>().enabled = false;
		}
		yield return TransitionToMainMenu(ZoneTransitionBlizzard, toCharacterSelection, TransitionTime, audioSnapshot);
	}

	public static IEnumerator TransitionToMainMenu(GameObject ZoneTransitionBlizzard, bool toCharacterSelection, float TransitionTime, AudioMixerSnapshot audioSnapshot = null)
	{
		GameSessionControllersAggregator.Instance.Dungeon.SetActive(true);
		// The blizzard is instantiated fresh and is not destroyed here.
		GameObject zoneTransitionBlizzard = Object.Instantiate(ZoneTransitionBlizzard);
		ParticleSystem particle = zoneTransitionBlizzard.gameObject.GetComponentInChildren<ParticleSystem>();
		yield return null;
		// The flag is set before the load starts, so the new scene can read it.
		MainMenuScene.SetCharacterSelectionUIAtStart = toCharacterSelection;
		AsyncOperation acyncLoad = SceneManager.LoadSceneAsync("MainMenuScene");
		// With activation held, Unity keeps the loaded scene waiting until the delay has let the
		// blizzard play.
		acyncLoad.allowSceneActivation = false;
		yield return new WaitForSeconds(TransitionTime);
		acyncLoad.allowSceneActivation = true;
		if (audioSnapshot != null)
		{
			audioSnapshot.TransitionTo(0.5f);
		}
		// The coroutine ends only once the main menu scene is active.
		yield return acyncLoad;
	}
}
