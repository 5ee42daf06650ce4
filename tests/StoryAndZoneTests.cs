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

    [Fact]
    public void AHeroWhoPerformedTheRitualAndIsSacrificedByAnotherTakesTheSquadIntoTheNextZone()
    {
        NewGameTests.StartTheWorld();
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        Headless.RunUntil(() => false, 10);
        var world = R.game.world;
        var drift = SnowDrift();
        var next = world.ZoneEntities[world.ZoneEntities.IndexOf(world.CurrentZone) + 1];
        var heroes = world.squad.Heroes.Select(h => (Hero)h.Instance).OrderBy(h => (h.transform.position - drift.InstancePos).sqrMagnitude).ToList();
        var victim = heroes[0];
        var murderer = heroes[1];
        Headless.Exceptions.Clear();

        // The hero nearest the drift performs the ritual the story put there and offers itself to be sacrificed.
        InputController.CharacterSelected(victim);
        Headless.Step();
        drift.Locator.StartTask(drift.Tasks.First(t => t.task.name == "Ritual"), victim);
        Assert.True(Headless.RunUntil(() => victim.Entity.Tasks.Any(t => t.task.name == "Sacrifice"), 1500));

        // Another hero sacrifices it: the murder at the drift, then the squad goes through into the next zone.
        InputController.CharacterSelected(murderer);
        Headless.Step();
        victim.Locator.StartTask(victim.Entity.Tasks.First(t => t.task.name == "Sacrifice"), murderer);
        Assert.True(Headless.RunUntil(() => GamePanel.SceneInstance.NextZoneTransition, 1500));
        Assert.True(Headless.RunUntil(() => world.CurrentZone == next, 600));

        Assert.True(victim.IsDead);
        Assert.All(heroes.Skip(1), hero => Assert.True(next.Shape.shape.border.ContainsPoint(B.ABC.ToGrid(hero.transform.position))));
        Assert.Empty(Headless.Exceptions);
    }
}
