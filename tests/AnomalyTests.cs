/*
 * One test drives a new game step by step through Headless.RunUntil waits, each with a limit. It
 * checks the quest that the dig completes, the hero the anomaly pursues, the health that hero
 * loses, and the state left once the anomaly is gone.
 */
using System.Linq;
using Balance;
using UnityEngine;
using Xunit;

/// <summary>Anomalies in a new game's world: one appears, pursues a hero, attacks it and disappears.</summary>
public class AnomalyTests
{
    [Fact]
    public void DiggingTheSnowDriftWakesTheStorysAnomalyWhichPursuesAHeroHarmsItAndDisappearsAfterItsLifeTime()
    {
        TaskTests.StartWithTheFirstHeroSelected();
        var hero = TaskTests.hero;
        var heroes = R.game.world.squad.Heroes.ToList();
        var description = B.ABC.characters.AllAnomalies.Single();
        var drift = R.game.world.CurrentZone.Blockers.First();
        Assert.DoesNotContain(R.game.world.squad.Characters, c => c.Description == description);

        // The story's quest waits on a hero digging the drift, then makes the anomaly appear near the squad.
        drift.Locator.StartTask(drift.Tasks.First(t => t.task.name == "Dig"), hero);
        Assert.True(Headless.RunUntil(() => R.game.world.squad.Characters.Any(c => c.Description == description), 1000));
        Assert.True(R.game.story.IsQuestCompleted(R.game.story.Quests.Single(q => q.quest.name == "Awakening").quest));
        var npc = (NPC)R.game.world.squad.Characters.Single(c => c.Description == description).Instance;
        // The test waits for the anomaly's effects applier before reading the hero it pursues.
        Assert.True(Headless.RunUntil(() => npc.EffectsApplier != null, 100));
        var pursued = npc.Entity.HeroToPursuit;
        Assert.Contains(pursued, heroes);
        // Health before the attack, used to check a loss of at least 30 after it.
        var health = pursued.stats[StatType.Health].value;

        Assert.True(Headless.RunUntil(() => npc.EffectsApplier.HeroesUnderAttackEffects.Contains(pursued), 600));
        Assert.True(npc.Attack);
        Assert.True(pursued.stats[StatType.Health].value <= health - 30);

        // npc is a local that never changes, so this waits for its overloaded == to report the
        // object destroyed.
        Assert.True(Headless.RunUntil(() => npc == null, 600));
        Assert.DoesNotContain(R.game.world.squad.Characters, c => c.Description == description);
        // After the anomaly leaves, the pursued hero no longer shows the anomaly warning.
        Assert.False(pursued.Instance.visualAnomalyWarningEnable);
        Assert.Empty(Headless.Exceptions);
    }
}
