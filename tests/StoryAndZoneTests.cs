using System.Linq;
using Balance;
using UnityEngine;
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
}
