/*
 * Drives the world's HUD headlessly in one long test: keyboard panning, wheel zoom, the
 * edge-scroll arrow and cursor, the game log, a hero's speech bubble and the in-game menu toggled
 * by Escape. Each input is set through Input, given effect by Headless.Step, then released, and
 * the camera, panel and log are read back to check the result. The log found after the L key is
 * reused later, so the search's log line is checked in the same log that already holds the printed
 * message.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The world's HUD: the camera the player pans and zooms, the game log, the speech bubbles, the in-game menu.</summary>
public class HudTests
{
    [Fact]
    public void TheScrollKeysPanTheCameraTheWheelZoomsItTheOpenedLogListsEachMessageOnceAHeroSaysWhatItDoesInABubbleAndEscapeTogglesTheInGameMenu()
    {
        NewGameTests.StartTheWorld();
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        Headless.RunUntil(() => false, 10);
        // The cursor starts at the screen's centre, away from the right edge where the arrow of
        // the edge scroll takes over.
        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
        InputController.CharacterSelected((Hero)R.game.world.squad.Heroes[0].Instance);
        Headless.Step();
        Headless.Exceptions.Clear();
        var camera = Camera.main;

        var position = camera.transform.position;
        Input.Press(KeyCode.D);
        // The condition never holds, so D stays held for 15 steps.
        Headless.RunUntil(() => false, 15);
        Input.Release(KeyCode.D);
        Headless.Step();
        var panned = camera.transform.position - position;
        // The move must lie along the camera's right axis by more than 0.1, with height unchanged
        // to three decimals.
        Assert.True(Vector3.Dot(panned, camera.transform.right) > 0.1f);
        Assert.Equal(0f, panned.y, 3);

        float size = camera.orthographicSize;
        // A positive wheel value for one step must shrink the orthographic size, zooming in; the
        // axis is reset to 0 at once.
        Input.SetAxis("Mouse ScrollWheel", 0.1f);
        Headless.Step();
        Input.SetAxis("Mouse ScrollWheel", 0f);
        Assert.True(camera.orthographicSize < size);

        // At the screen's right edge the cursor gives way to the arrow of the edge scroll, and comes back inside.
        var arrow = GamePanel.SceneInstance.GetComponentInChildren<ArrowEdge>(true);
        // Screen.width - 1 is the rightmost pixel column, inside the screen at its right edge.
        Input.mousePosition = new Vector3(Screen.width - 1, Screen.height / 2f);
        Headless.Step();
        Assert.True(arrow.gameObject.activeSelf);
        Assert.False(Cursor.visible);
        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
        Headless.Step();
        Assert.False(arrow.gameObject.activeSelf);
        Assert.True(Cursor.visible);

        Input.Press(KeyCode.L);
        Headless.Step();
        Input.Release(KeyCode.L);
        GamePanelLog.Print("radio check");
        Headless.Step();
        var log = GamePanel.SceneInstance.GetComponentsInChildren<IGameLog>().First(l => l.isActiveAndEnabled);
        // Assert.Single requires the printed message to appear exactly once among the log's texts.
        Assert.Single(log.GetComponentsInChildren<Text>(), text => text.text == "radio check");

        // The hero sent to search the nearest locker says so: a bubble over it, one with its name and words, a log line.
        var hero = (Hero)R.game.world.squad.Heroes[0].Instance;
        // The nearest locker is chosen by squared distance to the first hero.
        var locker = R.game.world.CurrentZone.AllProps.Where(p => p.Tasks.Any(t => t.task.name == "Search")).OrderBy(p => (p.InstancePos - hero.transform.position).sqrMagnitude).First();
        locker.Locator.StartTask(locker.Tasks.First(t => t.task.name == "Search"), hero);
        var words = LC.T("Search_phrase");
        Assert.True(Headless.RunUntil(() => Object.FindObjectsOfType<DialogTooltipIcon>().Any(d => d.IsVisible && d.Message == words), 900));
        var bubble = Object.FindObjectsOfType<DialogTooltipIcon>().First(d => d.Message == words);
        Assert.Contains(bubble.GetComponentsInChildren<Text>(), text => text.text == hero.Entity.Description.Caption);
        Assert.Contains(Object.FindObjectsOfType<DialogTooltip>(), d => d.Speaker == hero && d.isActiveAndEnabled);
        // Exactly one log text must hold the hero's words, matched by Contains since the line
        // carries more than the words.
        Assert.Single(log.GetComponentsInChildren<Text>(), text => text.text.Contains(words));

        Input.Press(KeyCode.Escape);
        Headless.Step();
        Input.Release(KeyCode.Escape);
        Assert.True(GamePanel.SceneInstance.IsInGameMenuShown());
        // A released step comes between the two presses, so the second press is a separate
        // key-down that closes the menu.
        Headless.Step();
        Input.Press(KeyCode.Escape);
        Headless.Step();
        Input.Release(KeyCode.Escape);
        Assert.False(GamePanel.SceneInstance.IsInGameMenuShown());
        Assert.Empty(Headless.Exceptions);
    }
}
