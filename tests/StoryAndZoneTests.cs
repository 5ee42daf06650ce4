using System.Linq;
using Balance;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The story of a new game and the squad's way into the next zone through the occult murder at the zone's snow drift.</summary>
public class StoryAndZoneTests
{
    static PropsEntity SnowDrift()
    {
        return R.game.world.CurrentZone.Blockers.Single();
    }

    [Fact]
    public void TheArrivalQuestCompletesAsTheWorldStartsAndItsActionPutsTheRitualOnTheSnowDriftBarringTheWay()
    {
        NewGameTests.StartTheWorld();

        var arrival = R.game.story.Quests.Single(q => q.quest.name == "Arrival");
        Assert.Equal(StoryQuestInstance.State.Completed, arrival.state);
        Assert.True(R.game.story.IsQuestCompleted(arrival.quest));
        Assert.Contains(SnowDrift().Tasks, t => t.task.name == "Ritual");
        Assert.Empty(Headless.Exceptions);
    }

    /// <summary>The hero nearest the altar performs its ritual and so offers itself; the next nearest sacrifices it.</summary>
    internal static Hero Sacrifice(PropsEntity altar, string ritual, string sacrifice)
    {
        var heroes = R.game.world.squad.Heroes.Select(h => (Hero)h.Instance).Where(h => !h.IsDead)
            .OrderBy(h => (h.transform.position - altar.InstancePos).sqrMagnitude).ToList();
        var victim = heroes[0];
        InputController.CharacterSelected(victim);
        Headless.Step();
        altar.Locator.StartTask(altar.Tasks.First(t => t.task.name == ritual), victim);
        Assert.True(Headless.RunUntil(() => victim.Entity.Tasks.Any(t => t.task.name == sacrifice), 1500));
        InputController.CharacterSelected(heroes[1]);
        Headless.Step();
        victim.Locator.StartTask(victim.Entity.Tasks.First(t => t.task.name == sacrifice), heroes[1]);
        return victim;
    }

    /// <summary>A new world whose squad has gone through the occult murder at the first zone's drift into the next zone and plays on.</summary>
    internal static Hero IntoTheNextZone(bool zonePassedBefore = false)
    {
        NewGameTests.StartTheWorld(zonePassedBefore);
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        Headless.RunUntil(() => false, 10);
        var world = R.game.world;
        var next = world.ZoneEntities[world.ZoneEntities.IndexOf(world.CurrentZone) + 1];
        Headless.Exceptions.Clear();
        var victim = Sacrifice(SnowDrift(), "Ritual", "Sacrifice");
        Assert.True(Headless.RunUntil(() => GamePanel.SceneInstance.NextZoneTransition, 1500));
        Assert.True(Headless.RunUntil(() => world.CurrentZone == next, 600));
        // The loading screen fills, closes by itself and time runs again in the new zone.
        Assert.True(Headless.RunUntil(() => !LoadingScreen.Instance.gameObject.activeSelf && !GamePanel.SceneInstance.NextZoneTransition, 600));
        Headless.RunUntil(() => false, 10);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(R.game.scheduler.IsStopped());
        return victim;
    }

    [Fact]
    public void AHeroWhoPerformedTheRitualAndIsSacrificedByAnotherTakesTheSquadIntoTheNextZoneWhichTheMapShows()
    {
        var victim = IntoTheNextZone();
        var world = R.game.world;

        Assert.True(victim.IsDead);
        Assert.All(world.squad.Heroes.Where(h => h.Instance != victim), hero => Assert.True(world.CurrentZone.Shape.shape.border.ContainsPoint(B.ABC.ToGrid(hero.Instance.transform.position))));
        Assert.Empty(Headless.Exceptions);

        // The map key shows a point for each zone of the way, the last one the final zone.
        Input.Press(KeyCode.M);
        Headless.Step();
        Input.Release(KeyCode.M);
        Assert.True(Headless.RunUntil(() => GamePanel.SceneInstance.mapWindow.gameObject.activeSelf, 100));
        var points = NewGameTests.Named<Transform>(GamePanel.SceneInstance.mapWindow, "zoneContent").GetComponentsInChildren<ZonePointUI>();
        Assert.Equal(3, points.Length);
        Assert.Equal(new[] { false, false, true }, points.Select(p => NewGameTests.Named<Transform>(p, "finalZoneGameObject").gameObject.activeSelf));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void ACarefulSearchRaisesTheQuestWhoseChoiceShakesALockerAndPutsItsTaskOnTheDriftsLocator()
    {
        TaskTests.StartWithTheFirstHeroSelected();
        // The doctor holds the crowbar a careful search needs.
        var hero = (Hero)R.game.world.squad.Heroes[1].Instance;
        var position = hero.transform.position;
        var locker = R.game.world.CurrentZone.AllProps.Where(p => p.Tasks.Any(t => t.task.name == "SearchCarefully")).OrderBy(p => (p.InstancePos - position).sqrMagnitude).First();
        var quest = R.game.story.Quests.Single(q => q.quest.name == "Discovery");
        Assert.Equal(StoryQuestInstance.State.Available, quest.state);

        // The quest waits on a hero searching carefully, then offers its choices and stops the time.
        locker.Locator.StartTask(locker.Tasks.Single(), hero);
        Assert.True(Headless.RunUntil(() => Object.FindObjectOfType<QuestChoiseWindow>() != null, 1000));
        Assert.Equal(StoryQuestInstance.State.Completed, quest.state);
        var window = Object.FindObjectOfType<QuestChoiseWindow>();
        var plates = window.GetComponentsInChildren<QuestChoisePlate>().ToList();
        Assert.Equal(new[] { "Discovery_Follow", "Discovery_Ignore" }.Select(k => LC.T(k)), plates.Select(p => NewGameTests.Named<Text>(p, "description").text));
        var time = R.game.env.TimeSinceStartInSec;
        Headless.RunUntil(() => false, 30);
        Assert.Equal(time, R.game.env.TimeSinceStartInSec);

        // Following the arrows shakes a locker and puts the noise's search on the drift, with its button.
        plates[0].GetComponent<Button>().onClick.Invoke();
        Assert.True(Headless.RunUntil(() => window == null, 100));
        var shake = Object.FindObjectOfType<ShakeObject>();
        Assert.Equal("Locker", shake.AttachedToProp.Props.name);
        var drift = R.game.world.CurrentZone.Blockers.First();
        Headless.RunUntil(() => false, 30);
        Assert.True(R.game.env.TimeSinceStartInSec > time);
        var noise = drift.Tasks.Single(t => t.task.name == "SearchByTheNoise");
        var other = TaskTests.hero;
        InputController.CharacterSelected(other);
        Headless.Step();
        drift.Locator.StartTask(noise, other);
        Assert.True(Headless.RunUntil(() => other.Entity.ActiveTask == noise, 1000));
        Assert.Empty(Headless.Exceptions);
    }
}
