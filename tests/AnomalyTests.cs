using System.Linq;
using Balance;
using UnityEngine;
using Xunit;

/// <summary>Anomalies in a new game's world: one appears, pursues a hero, attacks it and disappears.</summary>
public class AnomalyTests
{
    [Fact]
    public void AnAnomalyAppearsPursuesAHeroHarmsItWithItsAttackAndDisappearsAfterItsLifeTime()
    {
        NewGameTests.StartTheWorld();
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        Headless.RunUntil(() => false, 10);
        Headless.Exceptions.Clear();
        var heroes = R.game.world.squad.Heroes.ToList();
        var description = B.ABC.characters.AllAnomalies.Single();

        // The regime spawns the zone's anomaly a few steps away from the squad, in its room.
        var npc = (NPC)R.game.regime.CharacterInstantiate(description, heroes[0].InstancePos + new Vector3(2.5f, 0, 0));
        Assert.True(Headless.RunUntil(() => npc.EffectsApplier != null, 100));
        Assert.Contains(npc.Entity, R.game.world.squad.Characters);
        var hero = npc.Entity.HeroToPursuit;
        Assert.Contains(hero, heroes);
        var health = hero.stats[StatType.Health].value;

        Assert.True(Headless.RunUntil(() => npc.EffectsApplier.HeroesUnderAttackEffects.Contains(hero), 300));
        Assert.True(npc.Attack);
        Assert.True(hero.stats[StatType.Health].value <= health - 30);

        Assert.True(Headless.RunUntil(() => npc == null, 300));
        Assert.DoesNotContain(R.game.world.squad.Characters, c => c.Description == description);
        Assert.Empty(Headless.Exceptions);
    }
}
