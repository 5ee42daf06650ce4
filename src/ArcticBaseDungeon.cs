using System.Collections;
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
    /// The squad the regime brings into a new game, side by side in the first room of the first zone.
    /// </summary>
    System.Collections.Generic.List<CharacterEntity> NewSquad(ArcticBaseEntity world)
    {
        var room = world.ZoneEntities[0].Buildings[0].Rooms[0].Shape.border.GetBounds().center;
        var start = new Vector3(room.x, 0f, room.y) * B.ABC.GridCellSize;
        return R.game.regime.Characters.Select((hero, i) => new CharacterEntity(hero, start + Vector3.right * i, Vector3.zero, world) { IsInSquad = true }).ToList();
    }
}
