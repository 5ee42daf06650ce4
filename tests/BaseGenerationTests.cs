/*
 * Checks that a world's base is laid out from its config and seed, by starting the world scene
 * headlessly and turning the result into text. StartWorld sets up each run from scratch: it clears
 * the menu flags and the private Paths flag, points the data and player folders at the test output
 * and a new temp folder, and installs the data assets. It then hands the ArcticBaseConfig asset to
 * the caller before the world scene loads, and waits for a current zone. Describe flattens every
 * zone into one string, so two generated worlds can be compared with a single equality. The tests
 * compare forced seeds, Random states and a generation made to fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Balance;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BaseGenerationTests
{
    /// <summary>Loads the data, lets the caller adjust it, then starts the world scene and runs until its base stands.</summary>
    static ArcticBaseEntity StartWorld(Action<ArcticBaseConfig> adjust)
    {
        // Runs first because one test calls StartWorld three times in a row, and every step below
        // expects a fresh headless run.
        Headless.Reset();
        // A run straight into the world, as after a normal new game, whatever the test before chose in the menu.
        typeof(MainMenuScene).GetProperty("TutorialSelected").SetValue(null, false);
        MainMenuScene.MultiplayerSelected = false;
        // GetRandomFileName gives a new name on each call, so each StartWorld in a test writes to
        // a player folder of its own.
        Headless.SetFolders(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), Path.Combine(Path.GetTempPath(), "arctic-tests-" + Path.GetRandomFileName()));
        // The player's folder is new, so no save of an earlier run is continued.
        typeof(Paths).GetField("inited", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        DataAssets.Install();
        // The callback runs after the assets are installed and before the scene loads, so a forced
        // seed, a Random.InitState or an edited zone config is already in place when generation
        // runs.
        adjust((ArcticBaseConfig)Headless.AssetOfType(typeof(ArcticBaseConfig)));
        Scenes.Register(false);
        SceneManager.LoadScene(Scenes.World);
        // The chained checks stop at the first missing link, so a game without a world is never
        // dereferenced; if the limit of 2000 passes first, the test fails here.
        Assert.True(Headless.RunUntil(() => R.game != null && R.game.world != null && R.game.world.CurrentZone != null, 2000));
        return R.game.world;
    }

    static void ForceSeed(ArcticBaseConfig config, uint seed)
    {
        // Writes the private instance field by reflection; FieldInfo.SetValue throws if the boxed
        // uint doesn't fit the field's type.
        typeof(ArcticBaseConfig).GetField("seed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(config, seed);
    }

    /// <summary>
    /// Each zone becomes one line: the zone config's name, its buildings joined by "; ", then all
    /// its props. A building gives its border, its rooms with their tags (an empty tag name when
    /// there is none) and its doors as grid position plus anchor. A prop gives its name, position,
    /// angle and bracketed task names. Items come out in collection order, so a change in order
    /// alone makes two worlds differ.
    /// </summary>
    static string Describe(ArcticBaseEntity world)
    {
        // Bounds with xMin 3, yMin 5, width 4 and height 2 read "3,5 4x2".
        Func<GridShape, string> rect = shape =>
        {
            var r = shape.GetBounds();
            return r.xMin + "," + r.yMin + " " + r.width + "x" + r.height;
        };
        return string.Join("\n", world.ZoneEntities.Select(zone => zone.Shape.config.name + ": "
            + string.Join("; ", zone.Buildings.Select(b => rect(b.Shape.border) + " rooms " + string.Join(" ", b.Shape.rooms.Select(r => rect(r.border) + " " + (r.tag == null ? "" : r.tag.name)))
                + " doors " + string.Join(" ", b.Shape.roomConections.Select(d => d.gridPosition + "" + d.anchor))))
            + " props " + string.Join(" ", zone.AllProps.Select(p => p.Props.name + p.Position + p.Angle + "[" + string.Join(",", p.Tasks.Select(t => t.task.name)) + "]"))));
    }

    [Fact]
    public void TheWorldGeneratesZonesOfBuildingsWithRoomsJoinedByDoorsAndPropsWithTasksTheSameForTheSameSeed()
    {
        var world = StartWorld(config => ForceSeed(config, 7));
        var first = Describe(world);

        // The shipped data yields exactly two zones for this seed.
        Assert.Equal(2, world.ZoneEntities.Count);
        foreach (var zone in world.ZoneEntities)
        {
            Assert.Equal(zone.Shape.config.BuildingCount, zone.Buildings.Count);
            foreach (var building in zone.Buildings)
            {
                var rooms = building.Shape.rooms;
                // A flood fill over the inner doors, which are those with a roomB. While any inner
                // door joins a reached room to an unreached one, each pass adds both rooms of
                // every door that touches the reached set. Each pass adds at least one room, so
                // the loop ends. With doors A-B and B-C, starting from A, both B and C are
                // reached. rooms[0] throws on a building with no rooms.
                var reached = new HashSet<RoomShape> { rooms[0] };
                while (building.Shape.roomConections.Any(d => d.roomB != null && reached.Contains(d.roomA) != reached.Contains(d.roomB)))
                    foreach (var door in building.Shape.roomConections.Where(d => d.roomB != null).ToList())
                        if (reached.Contains(door.roomA) || reached.Contains(door.roomB))
                            reached.UnionWith(new[] { door.roomA, door.roomB });
                Assert.Equal(rooms.Count, reached.Count);
                // At least one door per building has no second room.
                Assert.Contains(building.Shape.roomConections, d => d.roomB == null);
                // Every connection must have its own DoorEntity among the props of the building's
                // rooms, counted across all of its rooms.
                Assert.Equal(building.Shape.roomConections.Count, building.Rooms.SelectMany(r => r.Props).OfType<DoorEntity>().Count());
            }
        }
        var lockers = world.AllProps.Where(p => p.Props.name == "Locker").ToList();
        Assert.NotEmpty(lockers);
        // Single throws unless a locker has exactly one task, and that task must be one of the
        // four search variants.
        Assert.All(lockers, locker => Assert.Contains(locker.Tasks.Single().task.name, new[] { "Search", "SearchCarefully", "SearchByTheNoise", "SearchInTheDark" }));
        // Assert.All passes on an empty sequence, so this holds even in a world with no stove.
        Assert.All(world.AllProps.Where(p => p.Props.name == "Stove"), stove => Assert.Equal("AddFuel", stove.Tasks.Single().task.name));
        Assert.All(world.AllProps, props => Assert.NotNull(props.Instance));
        // One keypad a zone: its code or recipe is the zone's own.
        Assert.All(world.ZoneEntities, zone => Assert.Single(zone.AllProps, props => props.Instance.GetComponentInChildren<PropsInterfaceUI>(true) != null));

        // first was built before these runs reset the game, so it compares the dump of an earlier
        // world with that of a new one from the same seed.
        Assert.Equal(first, Describe(StartWorld(config => ForceSeed(config, 7))));
        Assert.NotEqual(first, Describe(StartWorld(config => ForceSeed(config, 8))));
    }

    [Fact]
    public void AGameWithoutAForcedSeedGetsItsOwnBaseAndAFailedGenerationIsRedoneWithAnotherSeed()
    {
        // With no forced seed, the two runs differ only in the Random state set inside the
        // callback, and they must still give different bases.
        var first = Describe(StartWorld(config => UnityEngine.Random.InitState(1)));
        Assert.NotEqual(first, Describe(StartWorld(config => UnityEngine.Random.InitState(2))));

        // Six buildings often don't fit into the warehouses zone: the first generations of this game fail and are redone.
        var restarts = 0;
        var world = StartWorld(config =>
        {
            UnityEngine.Random.InitState(4);
            BalanceObject zone;
            // Fetches the Warehouses zone config from the runtime balance cache and raises its
            // building count before generation reads it.
            SingletonBalanceObject<BalanceObjectsRuntimeCache>.Instance.GetBalanceObject(typeof(ArcticZoneConfig), "Warehouses", out zone);
            ((ArcticZoneConfig)zone).BuildingCount = 6;
            // Attached before the scene loads, so every restart logged during generation is
            // counted.
            Application.logMessageReceived += (message, trace, type) => restarts += message.Contains("GENERATION RESTARTED") ? 1 : 0;
        });
        Assert.True(restarts > 0);
        // Despite the restarts, the final world has each zone's full building count.
        Assert.All(world.ZoneEntities, zone => Assert.Equal(zone.Shape.config.BuildingCount, zone.Buildings.Count));
    }
}
