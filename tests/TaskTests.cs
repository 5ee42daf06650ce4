using System.IO;
using System.Linq;
using Balance;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Tasks on props in a new game started from the first scene: walk, start, work, complete or cancel.</summary>
public class TaskTests
{
    internal static Hero hero;
    internal static PropsEntity locker;
    static TaskInstance search;

    /// <summary>The world of a new game with its clock running, the first hero selected and the locker nearest to it.</summary>
    internal static void StartWithTheFirstHeroSelected()
    {
        NewGameTests.StartTheWorld();
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        Headless.RunUntil(() => false, 10);
        hero = (Hero)R.game.world.squad.Heroes[0].Instance;
        var position = hero.transform.position;
        locker = R.game.world.CurrentZone.AllProps.Where(p => p.Tasks.Any(t => t.task.name == "Search")).OrderBy(p => (p.InstancePos - position).sqrMagnitude).First();
        search = locker.Tasks.First(t => t.task.name == "Search");
        InputController.CharacterSelected(hero);
        Headless.Step();
        Headless.Exceptions.Clear();
    }

    static int Canned()
    {
        return hero.Entity.Items.InventoryItems.Where(i => i.item.name == "Canned").Sum(i => i.Amount);
    }

    internal static void Click(Vector3 ground)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(ground);
        Headless.Step();
        Input.Press(KeyCode.Mouse0);
        Headless.Step();
        Input.Release(KeyCode.Mouse0);
        Headless.Step();
    }

    /// <summary>The hero walks up to the prop, near enough for its task lighter to light it; the mouse goes over the prop
    /// where neither the hero nor another prop takes it, the locator shows its buttons and the task's one is clicked.</summary>
    internal static void WalkUpAndClickTheTaskButton(PropsEntity prop, TaskInstance task)
    {
        Click(prop.InstancePos + (hero.transform.position - prop.InstancePos).normalized);
        Assert.True(Headless.RunUntil(() => prop.Locator.IsLight && !hero.Goes, 600));
        var bounds = prop.InstanceGameObject.GetComponentInChildren<Collider>().bounds;
        var corner = bounds.extents * 0.8f;
        var signs = new[] { 1f, -1f };
        var spots = new[] { Vector3.zero }.Concat(from x in signs from y in signs from z in signs select new Vector3(x * corner.x, y * corner.y, z * corner.z));
        Assert.True(spots.Any(spot =>
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(bounds.center + spot);
            Headless.Step();
            return InputController.HighlightedObject != null && InputController.HighlightedObject.transform.IsChildOf(prop.InstanceGameObject.transform);
        }));
        TaskLocatorButton button = null;
        Assert.True(Headless.RunUntil(() => (button = prop.Locator.TaskButtons.FirstOrDefault(b => b.CurrentTask == task && b.gameObject.activeInHierarchy)) != null, 60));
        button.GetComponentInChildren<Button>(true).onClick.Invoke();
    }

    static void StartTheSearch()
    {
        WalkUpAndClickTheTaskButton(locker, search);
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask == search, 600));
        Assert.True(Headless.RunUntil(() => hero.CurrentState == CharacterState.StateType.Busy, 100));
    }

    [Fact]
    public void AHeroWalksToTheSearchWorksBusyUntilItCompletesWithItsLootAndQuittingSavesTheGame()
    {
        StartWithTheFirstHeroSelected();
        int canned = Canned();

        StartTheSearch();
        Assert.True(search.IsInProgress);
        Assert.Equal(canned, Canned());
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask == null, 2000));
        Assert.Equal(canned + 1, Canned());
        Assert.True(Headless.RunUntil(() => hero.CurrentState == CharacterState.StateType.Idle, 100));
        Assert.Empty(Headless.Exceptions);

        Assert.False(GameSessionControllersAggregator.SaveExist);
        Application.Quit();
        Headless.Run();
        Assert.True(File.Exists(GameSessionControllersAggregator.SavePath));
    }

    [Fact]
    public void TheStopButtonOfTheHerosPortraitCancelsItsTaskWithoutTheLoot()
    {
        StartWithTheFirstHeroSelected();
        int canned = Canned();
        StartTheSearch();

        Object.FindObjectsOfType<CharacterIconControlUI>().First(icon => icon.CurrentCharacter == hero).StopTaskAction();
        Assert.True(Headless.RunUntil(() => hero.CurrentState == CharacterState.StateType.Idle, 100));
        Assert.Null(hero.Entity.ActiveTask);
        Assert.False(search.IsInProgress);
        Headless.RunUntil(() => false, 700);
        Assert.Equal(canned, Canned());
        Assert.Empty(Headless.Exceptions);
    }

    /// <summary>A careful search needs the crowbar, which the doctor holds from the start: the engineer, who lacks it, walks
    /// up to the nearest locker that has one and stands clear of other props (where the mouse can point at it), and its
    /// careful search's button refuses him, with the reason in the game log.</summary>
    [Fact]
    public void TheCarefulSearchRefusesAHeroWithoutTheCrowbarWithTheReasonInTheLog()
    {
        StartWithTheFirstHeroSelected();
        var careful = R.game.world.CurrentZone.AllProps.Where(p => p.Tasks.Any(t => t.task.name == "SearchCarefully")
                && !R.game.world.CurrentZone.AllProps.Any(other => other != p && (other.InstancePos - p.InstancePos).magnitude < 1f))
            .OrderBy(p => (p.InstancePos - hero.transform.position).sqrMagnitude).First();
        var carefully = careful.Tasks.First(t => t.task.name == "SearchCarefully");
        WalkUpAndClickTheTaskButton(careful, carefully);
        Headless.RunUntil(() => false, 30);
        Assert.Null(hero.Entity.ActiveTask);
        Assert.False(carefully.IsInProgress);
        GamePanel.SceneInstance.OpenCloseLog();
        Headless.Step();
        var log = GamePanel.SceneInstance.GetComponentsInChildren<IGameLog>().First(l => l.isActiveAndEnabled);
        Assert.Contains(log.GetComponentsInChildren<Text>(), text => text.text == carefully.task.GetConditionsMessage(hero.Entity, careful));
        var doctor = R.game.world.squad.Heroes.Single(h => h.Ammo.CurrentToolWeapon != null && h.Ammo.CurrentToolWeapon.name == "Crowbar");
        Assert.True(carefully.task.CanStart(doctor, careful));
        Assert.Empty(Headless.Exceptions);
    }
}
