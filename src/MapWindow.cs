/*
 * Shows or hides the map window, pauses the game panel while it is open outside the tutorial, and
 * registers it as the panel's current window. Close and back actions all go to GamePanel.ShowMap
 * instead of hiding the window themselves.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapWindow : ControlModal {

    [SerializeField]
    Text mapCaption;

    protected override void Awake() {
        base.Awake();
        mapCaption.text = LC.T("MapTitle");
    }

    public void EnableMapWindow(bool enable) {
        gameObject.SetActive(enable);
        if (enable) {
            if (!MainMenuScene.TutorialSelected)
                SceneObj<GamePanel>.SceneInstance.Pause(true, false);

            SceneObj<GamePanel>.SceneInstance.CurrentWindow = SceneObj<GamePanel>.SceneInstance.mapWindow;
        }
        else {
            // The game resumes on hide only outside the tutorial and when the regime's WindowPause
            // flag is set; pausing on show doesn't check that flag.
            if (!MainMenuScene.TutorialSelected && R.game.regime.WindowPause)
                SceneObj<GamePanel>.SceneInstance.Pause(false, false);

            SceneObj<GamePanel>.SceneInstance.CurrentWindow = null;
        }
    }

    protected override void DoClose() {
        // Plays the click sound, then goes the same way as the close button.
        SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
        OnCloseButton();
    }

    public void OnCloseButton() {
        SceneObj<GamePanel>.SceneInstance.ShowMap();
    }

    protected override System.Action OnBackButton(Transform parent) {
        return OnCloseButton;
    }

    public override bool OnBackButton() {
        OnCloseButton();
        // Returning true reports that the back press was handled.
        return true;
    }
}
