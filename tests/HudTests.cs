using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The world's HUD: the camera the player pans and zooms, the game log.</summary>
public class HudTests
{
    [Fact]
    public void TheScrollKeysPanTheCameraTheWheelZoomsItAndTheOpenedLogListsTheGamesMessages()
    {
        NewGameTests.StartTheWorld();
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        Headless.RunUntil(() => false, 10);
        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
        InputController.CharacterSelected((Hero)R.game.world.squad.Heroes[0].Instance);
        Headless.Step();
        Headless.Exceptions.Clear();
        var camera = Camera.main;

        var position = camera.transform.position;
        Input.Press(KeyCode.D);
        Headless.RunUntil(() => false, 15);
        Input.Release(KeyCode.D);
        Headless.Step();
        var panned = camera.transform.position - position;
        Assert.True(Vector3.Dot(panned, camera.transform.right) > 0.1f);
        Assert.Equal(0f, panned.y, 3);

        float size = camera.orthographicSize;
        Input.SetAxis("Mouse ScrollWheel", 0.1f);
        Headless.Step();
        Input.SetAxis("Mouse ScrollWheel", 0f);
        Assert.True(camera.orthographicSize < size);

        GamePanel.SceneInstance.OpenCloseLog();
        GamePanelLog.Print("radio check");
        Headless.Step();
        var log = GamePanel.SceneInstance.GetComponentsInChildren<IGameLog>().First(l => l.isActiveAndEnabled);
        Assert.Contains(log.GetComponentsInChildren<Text>(), text => text.text == "radio check");
        Assert.Empty(Headless.Exceptions);
    }
}
