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

    static void Click(Vector3 ground)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(ground);
        Headless.Step();
        Input.Press(KeyCode.Mouse0);
        Headless.Step();
        Input.Release(KeyCode.Mouse0);
        Headless.Step();
    }

    /// <summary>The mouse over a lit prop shows its locator's buttons; the task's one is clicked.</summary>
    static void ClickTheTaskButton(PropsEntity prop, TaskInstance task)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(prop.InstancePos);
        TaskLocatorButton button = null;
        Assert.True(Headless.RunUntil(() => (button = prop.Locator.TaskButtons.FirstOrDefault(b => b.CurrentTask == task && b.gameObject.activeInHierarchy)) != null, 60));
        button.GetComponentInChildren<Button>(true).onClick.Invoke();
    }

    /// <summary>The hero steps back from the locker (away from the others), still near enough for its task lighter to
    /// light it; the mouse over the locker shows the locator's buttons and the search's button is clicked.</summary>
    static void StartTheSearch()
    {
        var back = hero.transform.position + new Vector3(0f, 0f, -1.5f);
        Click(back);
        Assert.True(Headless.RunUntil(() => (hero.transform.position - back).magnitude < 0.3f, 300));
        Assert.True(locker.Locator.IsLight);
        ClickTheTaskButton(locker, search);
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

        // A careful search needs the crowbar, which the doctor holds from the start: the engineer, who lacks it, walks up to
        // the nearest locker that has one, and its careful search's button refuses him, with the reason in the game log.
        var careful = R.game.world.CurrentZone.AllProps.Where(p => p.Tasks.Any(t => t.task.name == "SearchCarefully"))
            .OrderBy(p => (p.InstancePos - hero.transform.position).sqrMagnitude).First();
        Click(careful.InstancePos + (hero.transform.position - careful.InstancePos).normalized);
        Assert.True(Headless.RunUntil(() => careful.Locator.IsLight && !hero.Goes, 600));
        var carefully = careful.Tasks.First(t => t.task.name == "SearchCarefully");
        ClickTheTaskButton(careful, carefully);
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
}
