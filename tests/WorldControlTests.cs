/*
 * Drives a new game's world through simulated keys, mouse clicks and frames. It checks the in-game
 * clock, which stops on the pause key and runs faster under ScaleTime, and how an open window
 * changes the pause. It also checks that heroes are selected through their portraits or by
 * clicking on them, and that a click on the ground sends the selected hero there. StartTheClock
 * must run first in each test, because it sets the shared clock and clears the startup exceptions.
 * Passed measures time as the difference in InGameTime across a fixed number of frames.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The world of a new game in the player's hands: the clock, its pause and scale, selecting a hero and moving it by click.</summary>
public class WorldControlTests
{
    /// <summary>
    /// Shared by all tests through this static field, and replaced by each call to StartTheClock.
    /// </summary>
    static TimeController clock;

    /// <summary>The world of a new game with its clock running (the loading screen clicked).</summary>
    static void StartTheClock()
    {
        NewGameTests.StartTheWorld();
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        Headless.RunUntil(() => false, 10);
        clock = R.game.GetComponent<TimeController>();
        // Exceptions logged during startup are cleared, so each final Assert.Empty sees only those
        // raised by the test itself.
        Headless.Exceptions.Clear();
    }

    static void Press(KeyCode key)
    {
        // The key is held for one frame and released on the next, so the game sees both a press
        // and a release.
        Input.Press(key);
        Headless.Step();
        Input.Release(key);
        Headless.Step();
    }

    /// <summary>In-game time passed over the given frames.</summary>
    static TimeSpan Passed(int frames)
    {
        var time = clock.InGameTime;
        Headless.RunUntil(() => false, frames);
        return clock.InGameTime - time;
    }

    /// <summary>A left click of the mouse on a point of the ground.</summary>
    static void Click(Vector3 ground)
    {
        // The ground point is projected to screen space, and a frame is stepped so the hover
        // updates before the button goes down.
        Input.mousePosition = Camera.main.WorldToScreenPoint(ground);
        Headless.Step();
        Press(KeyCode.Mouse0);
    }

    static Hero HeroAt(int index)
    {
        return (Hero)R.game.world.squad.Heroes[index].Instance;
    }

    [Fact]
    public void TheClockShownOnTheHudStopsOnThePauseKeyRunsAgainOnItAndRunsFasterWhenTimeIsScaled()
    {
        StartTheClock();
        var label = GamePanel.SceneInstance.GetComponentInChildren<GameTimeUI>();
        var text = label.GetComponentInChildren<Text>(true);
        var normal = Passed(30);
        Assert.True(normal > TimeSpan.Zero);
        // After only 30 frames the clock still reads day 1, hour 00, so the label shows just the
        // minutes.
        Assert.Equal(string.Format("1d 00:{0:00}", clock.InGameTime.Minutes), text.text);

        Press(KeyCode.Space);
        Assert.True(GamePanel.ActivePause);
        Assert.True(GamePanel.SceneInstance.activePauseLabel.activeSelf);
        var shown = text.text;
        // Across 90 paused frames no in-game time passes, and the label stays as it was.
        Assert.Equal(TimeSpan.Zero, Passed(90));
        Assert.Equal(shown, text.text);

        Press(KeyCode.Space);
        Assert.False(GamePanel.ActivePause);
        // The same 90 frames unpaused must add more than two in-game minutes, which also changes
        // the label.
        Assert.True(Passed(90) > TimeSpan.FromMinutes(2));
        Assert.NotEqual(shown, text.text);

        R.game.regime.ScaleTime(2f);
        // At scale 2, 30 frames should give twice the normal advance within 5%: for a normal 60 s,
        // between 114 and 126 s.
        Assert.InRange(Passed(30).TotalSeconds, normal.TotalSeconds * 1.9, normal.TotalSeconds * 2.1);
        R.game.regime.ScaleTime(1f);
        Assert.InRange(Passed(30).TotalSeconds, normal.TotalSeconds * 0.9, normal.TotalSeconds * 1.1);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void AWindowOpenedDuringThePauseKeepsTimeStoppedIgnoresThePauseKeyAndClosingItBringsThePauseBack()
    {
        StartTheClock();
        Press(KeyCode.Space);
        Press(KeyCode.M);
        // The map is opened while the game is paused.
        Assert.True(Headless.RunUntil(() => GamePanel.SceneInstance.CurrentWindow is MapWindow, 60));
        Assert.Equal(TimeSpan.Zero, Passed(30));
        // With a window open, the pause key does not start time again.
        Press(KeyCode.Space);
        Assert.Equal(TimeSpan.Zero, Passed(30));

        Press(KeyCode.M);
        Assert.True(Headless.RunUntil(() => GamePanel.SceneInstance.CurrentWindow == null, 60));
        // Closing the window returns to the pause that was active before it, not to running time.
        Assert.True(GamePanel.ActivePause);
        Assert.Equal(TimeSpan.Zero, Passed(30));
        Press(KeyCode.Space);
        Assert.True(Passed(30) > TimeSpan.Zero);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void ScalingTimeDuringThePauseLeavesTheGameStopped()
    {
        StartTheClock();
        Press(KeyCode.Space);
        R.game.regime.ScaleTime(0.5f);
        // ScaleTime during the pause keeps Unity's timeScale at zero rather than applying 0.5.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(TimeSpan.Zero, Passed(30));
    }

    [Fact]
    public void TheHeroPickedByItsPortraitWalksStraightToAFloorPointOfItsRoomAndThroughTheDoorIntoTheNextRoom()
    {
        StartTheClock();
        var doctor = HeroAt(1);
        Assert.NotSame(doctor, InputController.CurrentCharacter);
        var portrait = Object.FindObjectsOfType<CharacterIconControlUI>().First(icon => icon.CurrentCharacter == doctor);
        // The portrait's button named characterButton is the one that selects the hero.
        portrait.GetComponentsInChildren<Button>(true).First(b => b.name == "characterButton").onClick.Invoke();
        Headless.Step();
        Assert.Same(doctor, InputController.CurrentCharacter);

        var start = doctor.transform.position;
        // A point about 1.4 units away, which the test expects to lie on the floor of the doctor's
        // own room.
        var target = start + new Vector3(0.8f, 0f, -1.2f);
        Click(target);
        Assert.True(Headless.RunUntil(() => (doctor.transform.position - start).magnitude > 0.3f, 60));
        Assert.True(Headless.RunUntil(() => (doctor.transform.position - target).magnitude < 0.1f, 300));

        // A point of the next room past the wall beside the door, the corner farthest from the door.
        var room = doctor.Entity.CurrentRoom;
        // Only a door with rooms on both sides leads into a next room.
        var door = room.Building.GetDoorsForRoom(room).First(d => d.Shape.roomA != null && d.Shape.roomB != null);
        var next = (door.Shape.roomA == room.Shape ? door.Shape.roomB : door.Shape.roomA).entity;
        var doorway = door.Instance.transform.position;
        var bounds = next.Shape.border.GetBounds();
        // Each corner of the room's grid bounds is moved one cell toward the center and scaled
        // into world units. For example, with min (2,3) and center (5,6) the corner becomes
        // (3,0,4) times GridCellSize. The corner farthest from the doorway is taken.
        var corner = new[] { bounds.min, bounds.max, new Vector2(bounds.xMin, bounds.yMax), new Vector2(bounds.xMax, bounds.yMin) }
            .Select(c => new Vector3(c.x + Mathf.Sign(bounds.center.x - c.x), 0f, c.y + Mathf.Sign(bounds.center.y - c.y)) * B.ABC.GridCellSize)
            .OrderBy(c => (c - doorway).sqrMagnitude).Last();
        Click(corner);
        // The way is walked leg by leg, door first, and the hero stands a frame or two in the doorway between the legs.
        float byTheDoor = float.MaxValue;
        // The nearest approach to the doorway is tracked on every frame until the hero stands
        // still near the corner.
        Assert.True(Headless.RunUntil(() =>
        {
            byTheDoor = Mathf.Min(byTheDoor, (doctor.transform.position - doorway).magnitude);
            return (doctor.transform.position - corner).magnitude < 0.6f && !doctor.Goes;
        }, 1200));
        // Coming within 0.3 of the doorway shows that the path went through the door and not
        // through the wall.
        Assert.True(byTheDoor < 0.3f);
        Assert.Same(next, doctor.Entity.CurrentRoom);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void AClickOnAnotherHeroSelectsItInsteadOfSendingTheSelectedOneThere()
    {
        StartTheClock();
        var selected = InputController.CurrentCharacter;
        var other = R.game.world.squad.Heroes.Select(h => (Hero)h.Instance).First(h => h != selected);
        var start = selected.transform.position;

        // Clicking at the other hero's position must select that hero instead of ordering a walk.
        Click(other.transform.position);
        Assert.Same(other, InputController.CurrentCharacter);
        Headless.RunUntil(() => false, 30);
        // After 30 frames the previously selected hero has not moved at all.
        Assert.Equal(start, selected.transform.position);
        Assert.Empty(Headless.Exceptions);
    }
}
