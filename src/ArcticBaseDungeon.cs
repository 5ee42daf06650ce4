using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Balance;
using DungeonArchitect;
using UnityEngine;

/// <summary>
/// The base's prefab component. BuildOrLoad takes the world from the save or makes a new one and
/// has the builder on the same object generate it; syncCoroutine ends once the world is built and
/// its props stand in the scene.
/// </summary>
[RequireComponent(typeof(ArcticBaseDungeonBuilder))]
public class ArcticBaseDungeon : Dungeon
{
    /// <summary>
    /// Set by every BuildOrLoad; the loading screen clears it once the game shows.
    /// </summary>
    public bool justStarted;
    public bool wasLoaded;
    public Coroutine syncCoroutine;

    public void BuildOrLoad(GameSessionEnvironment gameEnv, GameSessionControllersAggregator.GameSessionSave save, ArcticBaseConfig config, bool isEasyMode)
    {
        config.SelectedZone = save.selectedZone;
        this.wasLoaded = save.world != null;
        this.justStarted = true;

        var world = save.world ?? new ArcticBaseEntity(config, save.squad) { isEasyMode = isEasyMode };
        gameEnv.world = world;
        this.Config = config;
        this.ActiveModel = world;

        var builder = this.GetComponent<ArcticBaseDungeonBuilder>();
        if (this.wasLoaded)
        {
            builder.SetEntityConfig(config, world);
            this.Restore(world);
        }
        else
        {
            builder.BuildDungeon(config, world);
        }
        this.syncCoroutine = this.StartCoroutine(this.Sync(builder, world));
    }

    /// <summary>
    /// Waits for a new world to finish generating, then emits the markers and builds the scene
    /// object of every prop under the dungeon, so they move with it when a zone is centred; then
    /// syncs the world and starts its current zone, the first one for a new world.
    /// </summary>
    IEnumerator Sync(ArcticBaseDungeonBuilder builder, ArcticBaseEntity world)
    {
        if (!this.wasLoaded)
        {
            yield return new WaitUntil(GenLog.IsDone);
        }

        builder.EmitMarkers();
        foreach (var socket in builder.PropSockets.Where(s => s.metadata is PropsEntity))
        {
            var go = ((PropsEntity)socket.metadata).CreateInstance();
            go.transform.SetParent(socket.parent != null ? socket.parent.transform : this.transform, true);
        }
        this.PlaceWalls(builder);
        // The objects a zone adds by name, made from their prefabs as the theme makes a marker's.
        foreach (var socket in builder.PropSockets.Where(s => s.SocketType.StartsWith(ArcticBaseDungeonBuilder.PREDEFINED_OBJECT)))
        {
            Instantiate(Resources.Load<GameObject>(socket.SocketType.Substring(ArcticBaseDungeonBuilder.PREDEFINED_OBJECT.Length)), this.transform);
        }

        // A loaded world brings back the squad of its save; a new one the squad the regime chose.
        yield return this.StartCoroutine(R.game.regime.CreateCharacters(this.wasLoaded ? world.squad.Characters.ToList() : this.NewSquad(world)));

        world.SyncState();
        world.SetCurrentZone(world.CurrentZone ?? world.ZoneEntities[0]);
    }

    /// <summary>
    /// The walls between rooms stand where the theme puts their wall and window pieces, a door's cell left open: one box a
    /// cell long on the Walls layer under the walls object of its room, which moves with the dungeon. A building's outer
    /// walls are left out, as the outdoors around the buildings is walked without them.
    /// </summary>
    void PlaceWalls(ArcticBaseDungeonBuilder builder)
    {
        var sockets = builder.PropSockets.Where(s => s.metadata is WallTransform).ToList();
        System.Func<PropSocket, Vector3> middle = s => s.Transform.MultiplyPoint3x4(Vector3.zero);
        var outside = new[] { ArcticBaseDungeonBuilder.OUTSIDE_WALL, ArcticBaseDungeonBuilder.OUTSIDE_WINDOW, ArcticBaseDungeonBuilder.OUTSIDE_DOOR };
        var inside = new[] { ArcticBaseDungeonBuilder.INSIDE_WALL, ArcticBaseDungeonBuilder.INSIDE_WINDOW };
        var outer = new HashSet<Vector3>(sockets.Where(s => outside.Any(s.SocketType.StartsWith)).Select(middle));
        var walls = sockets.Where(s => inside.Any(s.SocketType.StartsWith) && !outer.Contains(middle(s)));
        foreach (var group in walls.GroupBy(s => s.parent))
        {
            // A piece's forward runs along its cell of the wall.
            var lines = group.Select(s =>
            {
                var along = s.Transform.MultiplyPoint3x4(Vector3.forward * B.ABC.GridCellSize / 2f) - middle(s);
                return new KeyValuePair<Vector2, Vector2>(B.ABC.ToGrid(middle(s) - along), B.ABC.ToGrid(middle(s) + along));
            });
            List<BoxCollider> colliders = null;
            InterriorGenerator.CreateLineColliders(lines, 0.2f, group.Key, ref colliders);
            colliders.ForEach(c => c.gameObject.AddComponent<WallTile>());
            group.Key.SetLayerRecursively("Walls");
            group.Key.transform.SetParent(this.transform, true);
        }
    }

    /// <summary>
    /// A loaded world's shapes come back without what the save leaves out: their links to their
    /// entities and the zones' scene objects, made here as the generation makes them.
    /// </summary>
    void Restore(ArcticBaseEntity world)
    {
        foreach (var zone in world.ZoneEntities)
        {
            zone.Shape.entity = zone;
            // The builder draws the lanterns again from the seed, as for a new world.
            zone.Lanterns.Clear();
            zone.Shape.Inspection = new GameObject("Zone " + zone.Shape.config.name);
            zone.Shape.Inspection.transform.SetParent(this.transform, false);
            zone.Shape.hiddenZoneInspection = new GameObject("Hidden zone " + zone.Shape.config.name);
            zone.Shape.hiddenZoneInspection.transform.SetParent(this.transform, false);
            foreach (var building in zone.Buildings)
            {
                building.Shape.entity = building;
                foreach (var room in building.Rooms.Concat(new[] { building.StreetRoom }))
                    room.Shape.entity = room;
            }
        }
    }

    /// <summary>
    /// The squad the regime brings into a new game, side by side across the middle of the first room of the first zone,
    /// each an equal share of the room's width from the next and from the walls.
    /// </summary>
    System.Collections.Generic.List<CharacterEntity> NewSquad(ArcticBaseEntity world)
    {
        var room = world.ZoneEntities[0].Buildings[0].Rooms[0].Shape.border.GetBounds();
        var heroes = R.game.regime.Characters.ToList();
        return heroes.Select((hero, i) => new CharacterEntity(hero, new Vector3(room.xMin + room.width * (i + 1) / (heroes.Count + 1), 0f, room.center.y) * B.ABC.GridCellSize, Vector3.zero, world) { IsInSquad = true }).ToList();
    }
}
