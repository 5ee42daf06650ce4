/*
 * A modal window that, on Awake, registers itself as the GamePanel's lore window and current
 * window, plays an opening sound and raises the static justClicked flag until OnDestroy. Closing,
 * by Escape or otherwise, clears that registration, calls Pause(false, false) and, when
 * moveToMainMenuAtClose is set, clears the world and starts a transition to the main menu.
 */
using UnityEngine;

public class LoreWindowUI : ControlModal
{
  public bool moveToMainMenuAtClose;
  public static bool justClicked;

  protected override void Awake()
  {
    base.Awake();
    SceneObj<GamePanel>.SceneInstance.loreWindow = this;
    SceneObj<GamePanel>.SceneInstance.CurrentWindow = this;
    AndroidBackButtonManager.RemoveHandler(this);
    LoreWindowUI.justClicked = true;
    SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.loreWindowAppears);
  }

  private void Update()
  {
    if (!Input.GetKeyDown(KeyCode.Escape))
      return;
    this.DoClose();
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
    LoreWindowUI.justClicked = false;
  }

  protected override void DoClose()
  {
    SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.loreWindowClose);
    SceneObj<GamePanel>.SceneInstance.Pause(false, false);
    SceneObj<GamePanel>.SceneInstance.loreWindow = null;
    SceneObj<GamePanel>.SceneInstance.CurrentWindow = null;
    base.DoClose();
    if (!this.moveToMainMenuAtClose)
      return;
    GameSessionControllersAggregator.ClearWorld(false);
    // The coroutine runs on the GamePanel, so it keeps going if this window is disabled or
    // destroyed by the close.
    SceneObj<GamePanel>.SceneInstance.StartCoroutine(GameOverUI.TransitionToMainMenu((GameObject) B.gameSettings.resourcesSettings.prefabs.ZoneTransitionBlizzard, false, 2f, null));
  }
}
