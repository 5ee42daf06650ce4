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
        Assert.True(Headless.RunUntil(() => victim.Entity.Tasks.Any(t => t.task.name == "Sacrifice"), 600));

        // Another hero sacrifices it: the murder at the drift, then the squad goes through into the next zone.
        InputController.CharacterSelected(murderer);
        Headless.Step();
        victim.Locator.StartTask(victim.Entity.Tasks.First(t => t.task.name == "Sacrifice"), murderer);
        Assert.True(Headless.RunUntil(() => GamePanel.SceneInstance.NextZoneTransition, 600));
        Assert.True(Headless.RunUntil(() => world.CurrentZone == next, 600));

        Assert.True(victim.IsDead);
        Assert.All(heroes.Skip(1), hero => Assert.True(next.Shape.shape.border.ContainsPoint(B.ABC.ToGrid(hero.transform.position))));
        Assert.Empty(Headless.Exceptions);
    }
    [Fact]
    public void ACarefulSearchRaisesTheQuestWhoseChoiceShakesALockerAndPutsItsTaskOnTheDriftsLocator()
    {
        TaskTests.StartWithTheFirstHeroSelected();
        var hero = TaskTests.hero;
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
        var other = (Hero)R.game.world.squad.Heroes[1].Instance;
        InputController.CharacterSelected(other);
        Headless.Step();
        drift.Locator.StartTask(noise, other);
        Assert.True(Headless.RunUntil(() => other.Entity.ActiveTask == noise, 1000));
        Assert.Empty(Headless.Exceptions);
    }
}
