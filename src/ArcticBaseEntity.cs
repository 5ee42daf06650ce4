/*
 * Holds a generated arctic base as a list of zones and advances its simulation each tick. The
 * seeded constructor creates three StateRandom streams and a RandomController from one seed:
 * R.Seed in multiplayer, otherwise the config seed, or a random seed when the config gives zero.
 * UpdateTime places each squad character in a room, then updates buildings, zones and registered
 * extra items. SetCurrentZone switches the active zone, toggles inspection objects, shifts all
 * grid data, props, the dungeon object and characters so the new zone's center sits at the origin,
 * and then applies that zone's start fuel once.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using Balance;

public class ArcticBaseEntity : DungeonArchitect.IDungeonModel, IUpdatable
{
    public bool isEasyMode;
    public bool isCurrentZoneFinal;
    public bool isCurrentZoneAlienShip;
    /// <summary>
    /// Backing value for Temperature, whose getter returns 100 instead whenever
    /// R.game.world.isCurrentZoneAlienShip is set.
    /// </summary>
    [SerializeField]
    float temperature;

    public RandomController randomController;

    public ArcticBaseShape shape = new ArcticBaseShape();

    [SerializeField]
    List<ZoneEntity> zoneEntities = new List<ZoneEntity>();

    /// <summary>
    /// Filled by AddUpdatableItem and ticked last in UpdateTime. It is marked to be skipped by
    /// FullInspector serialization.
    /// </summary>
    [FullInspector.NotSerialized]
    List<IUpdatable> OtherUpdatableItems = new List<IUpdatable>();

    [SerializeField]
    List<CharacterEntity> npcs = new List<CharacterEntity>();

    /// <summary>
    /// World units per grid cell on each axis, taken from config.GridCellSize. UpdateTime divides
    /// world x and z by it to get grid coordinates.
    /// </summary>
    [SerializeField]
    Vector3 gridScale;

    public class GenerationConfiguration
    {
        public bool DisableSnowGround = false;
    }

    public GenerationConfiguration GenerationConfig = new GenerationConfiguration();

    /// <summary>
    /// Only Random is created here, under a fixed name. RandomAnomaly, HostRandom,
    /// randomController, squad and CustomEntities stay null.
    /// </summary>
    public ArcticBaseEntity()
    {
        Random = new StateRandom("ArcticBaseEntityWithoutSeed");
    }

    public ArcticBaseEntity(Balance.ArcticBaseConfig config, Squad squad)
    {
        int seed;
        if (MainMenuScene.MultiplayerSelected)
        {
            seed = (int)R.Seed;
        }
        else
        {
            seed = (int)config.Seed;
            // A zero config seed means no fixed seed. For example, UnityRandom.value 0.5 gives 0.5
            // * int.MaxValue = 1073741823.
            if (seed == 0)
            {
                seed = (int)(UnityRandom.value * int.MaxValue);
            }
        }

        // Each stream is a separate object, so draws from one never advance another.
        Random = new StateRandom(seed, "ArcticBaseEntity.Random");
        RandomAnomaly = new StateRandom(seed, "ArcticBaseEntity.RandomAnomaly");
        HostRandom = new StateRandom(seed, "ArcticBaseEntity.HostRandom");
        randomController = new RandomController(config.RandomSettings, seed);

        this.squad = squad;
        this.Temperature = config.Temperature.EnvironmentTemperature;
        gridScale = Vector3.one * config.GridCellSize;
        CustomEntities = new List<ICustomEntity>();
    }

    void IUpdatable.UpdateTime(double time)
    {
        ((IUpdatable)CurrentZone.Anomaly).UpdateTime(time);
        // Works on a copy so that characters already placed can be removed without changing the
        // squad's own list.
        var characters = new List<CharacterEntity>(squad.Characters);
        var Delete = new List<CharacterEntity>();
        foreach (var b in buildings)
        {
            Delete.Clear();
            foreach (var c in characters)
            {
                // Characters with no Instance stay in the list, so the loop after the buildings
                // sets their CurrentRoom to null.
                if (c.Instance == null)
                    continue;
                var point3 = c.Instance.transform.position;
                // The world position is projected onto the x/z grid. For example, (10, y, 6) with
                // a cell size of 2 gives (5, 3).
                var point = new Vector2(point3.x / gridScale.x, point3.z / gridScale.z);

                // The building's bounding box is a coarse test, and the exact room is then
                // searched. CurrentRoom becomes null when the point lies inside the bounds but in
                // no room.
                if (b.Shape.border.GetBounds().Contains(point))
                {
                    c.CurrentRoom = b.Rooms.Find(room => room.Shape.border.ContainsPoint(point));
                    Delete.Add(c);
                }
            }
            // Removing the placed characters makes the first building whose bounds contain a
            // character win. Later buildings never reassign that character.
            foreach (var d in Delete)
            {
                characters.Remove(d);
            }

            b.Update(time);
        }

        // Characters left over are outside every building, or have no Instance.
        foreach (var c in characters)
        {
            c.CurrentRoom = null;
        }

        foreach (var z in zoneEntities)
        {
            z.UpdateTime(time);
        }

        foreach (var o in OtherUpdatableItems)
        {
            o.UpdateTime(time);
        }
    }

    public float CameraRotationAngle { get; set; }

    public List<ZoneEntity> ZoneEntities
    {
        get { return zoneEntities; }
    }

    public ZoneEntity CurrentZone { get; private set; }

    /// <summary>
    /// Histories are concatenated in zone order.
    /// </summary>
    public IEnumerable<Balance.QTE> QTEHistory
    {
        get
        {
            return ZoneEntities.Select(zone => zone.QteController).SelectMany(controller => controller.History);
        }
    }

    public IEnumerable<PropsEntity> AllLanterns
    {
        get { return ZoneEntities.SelectMany(zone => zone.Lanterns); }
    }

    public IEnumerable<PropsEntity> AllBlockers
    {
        get { return ZoneEntities.SelectMany(zone => zone.Blockers); }
    }

    public IEnumerable<PropsEntity> AllEntrances
    {
        get { return ZoneEntities.SelectMany(zone => zone.Entrances); }
    }

    /// <summary>
    /// A lazy view that is re-evaluated on every enumeration. Buildings copies it into a new list,
    /// so adding to that list never changes any zone.
    /// </summary>
    IEnumerable<BuildingEntity> buildings
    {
        get
        {
            return ZoneEntities.SelectMany(zone => zone.Buildings);
        }
    }

    public List<BuildingEntity> Buildings
    {
        get
        {
            return buildings.ToList();
        }

    }

    public IEnumerable<PropsEntity> AllProps
    {
        get
        {
            return ZoneEntities.SelectMany(zone => zone.AllProps);
        }
    }

    public IEnumerable<ITaskHolder> AllPropsAsHolders
    {
        get { return AllProps.Select(props => (ITaskHolder)props); }
    }

    public IEnumerable<RoomEntity> AllRooms
    {
        get { return ZoneEntities.SelectMany(zone => zone.AllRooms); }
    }

    public IEnumerable<RoomEntity> AvailableRooms
    {
        get
        {
            return AllRooms.Where(room => room.IsAvailable);
        }
    }

    public IEnumerable<RoomEntity> InRooms
    {
        get
        {
            return ZoneEntities.SelectMany(zone => zone.Rooms);
        }
    }

    public IEnumerable<RoomEntity> OutRooms
    {
        get
        {
            return ZoneEntities.SelectMany(zone => zone.StreetRooms);
        }
    }

    /// <summary>
    /// With a predicate, it is applied to p.Instance before the membership test in props.
    /// </summary>
    public IEnumerable<PropsEntity> FindPropsEntities(IEnumerable<Balance.CommonProps> props, Func<IProps, bool> predicate = null)
    {
        if (predicate == null)
        {
            return AllProps.Where(p => props.Contains(p.Props));
        }

        return AllProps.Where(p => predicate(p.Instance) && props.Contains(p.Props));
    }

    public System.Random Random { get; private set; }
    public System.Random RandomAnomaly { get; private set; }
    public System.Random HostRandom { get; private set; }
    public Squad squad { get; private set; }
    public IStory Story { get { return R.game.story; } }
    public List<ICustomEntity> CustomEntities { get; private set; }
    public float Temperature { get { return R.game.world.isCurrentZoneAlienShip ? 100f : temperature; } set { temperature = value; } }
    public bool IsInTutorial { get { return B.ABC.Tutorial.Zones.Zones.Contains(CurrentZone.Shape.config); } }

    public IEnumerable<CharacterEntity> Npcs
    {
        get { return npcs; }
    }

    /// <summary>
    /// Needs at least one zone whose first entry has at least one building; otherwise the indexing
    /// throws.
    /// </summary>
    public Vector2 CenterPosition
    {
        get { return ZoneEntities[0].Buildings[0].Shape.border.CenterInt; }
    }

    [FullInspector.NotSerialized]
    public World Instance { get; private set; }

    public RoomEntity GetRoomByPoint(Vector3 inWorld, bool insideOnly = false)
    {
        // The world-to-grid conversion runs inside the predicate, so it is repeated for every room
        // tested.
        System.Func<RoomEntity, bool> predicate =
            (room) =>
            {
                var pos = B.ABC.ToGrid(inWorld);
                return room.Shape.border.ContainsPoint(pos);
            };
        // Inner rooms are checked first, and street rooms only when insideOnly is false.
        // SingleOrDefault throws if two rooms of the same kind both contain the point.
        return InRooms.SingleOrDefault(predicate)
            ?? (!insideOnly ? OutRooms.SingleOrDefault(predicate) : null);
    }

    public IEnumerable<ITaskHolder> GetHolderByPoint(Vector2Int pos)
    {
        // Reads from R.game.world rather than this instance. It matches both props and squad
        // characters that implement ITaskHolder.
        return R.game.world.AllPropsAsHolders.Concat(R.game.world.squad.Characters.OfType<ITaskHolder>())
            .Where(i => i.GridPosition == pos);
    }

    /// <summary>
    /// FakeVisit records the original active state of objects into oldState. One frame later every
    /// recorded object is restored, so the caller must run the coroutine past its yield.
    /// </summary>
    public System.Collections.IEnumerator VisitZone(ZoneEntity zone)
    {
        var oldState = new Dictionary<GameObject, bool>();
        zone.Rooms.ForEach(r => r.FakeVisit(oldState));
        yield return null;
        oldState.ForEach(os => os.Key.SetActive(os.Value));
    }

    public void SetCurrentZone(ZoneEntity zone)
    {
        // Rooms of the zone being left become unavailable. Selecting the same zone again keeps
        // their availability.
        if (CurrentZone != null && CurrentZone != zone)
        {
            foreach (var room in CurrentZone.Rooms)
            {
                room.IsAvailable = false;
            }
        }
        CurrentZone = zone;
        // Requires CurrentZone.ChoosenTargetBudget to be non-null, because its name is logged.
        R.game.regime.NetLog("Zone {0} started with quest {1}", CurrentZone.Shape.config.name, CurrentZone.ChoosenTargetBudget.name);

        foreach (var z in shape.zones)
        {
            z.Inspection.SetActive(z.entity == CurrentZone);
            z.hiddenZoneInspection.SetActive(z.entity != CurrentZone);
        }
        // Recentering runs before fuel setup. The fuel step only touches prop values, not
        // positions.
        SetCurrentZoneShape(zone.Shape);
        SetCurrentZoneStartFuel();
    }

    void SetCurrentZoneStartFuel()
    {
        if (CurrentZone == null)
            return;

        if (CurrentZone.Shape.config.FuelConfig == null)
            return;

        if (CurrentZone.Shape.config.FuelConfig.items == null)
            return;

        // fuelWasSpecified ensures start fuel is applied only the first time a zone becomes
        // current.
        if (CurrentZone.fuelWasSpecified)
            return;

        CurrentZone.fuelWasSpecified = true;

        foreach (var fuellConfigEntity in CurrentZone.Shape.config.FuelConfig.items)
        {
            // Each config item sets StartFuel on every FuelEntity in the zone whose Props matches
            // that item's prop.
            CurrentZone.AllProps.OfType<FuelEntity>().Where(p=>p.Props == fuellConfigEntity.prop).ForEach(p=>p.StartFuel = fuellConfigEntity.fuel);
        }
    }

    public void AddBuilding(BuildingEntity building, ZoneEntity zone)
    {
        building.ArcticBase = this;
        foreach (var r in building.Rooms)
        {
            r.Building = building;
        }
        // Find returns null when the zone is not in ZoneEntities, which makes the Add call throw.
        ZoneEntities.Find(z => zone == z).Buildings.Add(building);
    }

    public void AddUpdatableItem(IUpdatable updatable)
    {
        OtherUpdatableItems.Add(updatable);
    }

    public string PrintInfo()
    {
        var s = "[WorldEntity] ";

        s += "Building count : " + buildings.Count();

        foreach (var b in buildings)
        {
            s += "\n" + b.PrintInfo();
        }

        return s;
    }

    public void SyncState()
    {
        foreach (var c in squad.Heroes)
        {
            c.ArcticBase = this;
        }
        foreach (var building in buildings)
        {
            building.SyncState();
        }
    }

    /// <summary>
    /// Only the shape and zone list are reset. Npcs, OtherUpdatableItems and the random streams are
    /// kept.
    /// </summary>
    public void ResetModel()
    {
        shape = new ArcticBaseShape();
        ZoneEntities.Clear();
    }

    public DungeonArchitect.DungeonToolData ToolData { get; set; }

    public virtual DungeonArchitect.DungeonToolData CreateToolDataInstance()
    {
        return ScriptableObject.CreateInstance<DungeonArchitect.DungeonToolData>();
    }

    void SetCurrentZoneShape(ZoneShape zone)
    {
        // Negating the zone center moves it to the origin. For example, a center of (12, 8) gives
        // a move of (-12, -8). The offset is added to current coordinates, so the center already
        // shifted by earlier calls still lands at the origin.
        var move = -zone.shape.border.CenterInt;
        foreach (var z in zoneEntities)
        {
            foreach (var lane in z.Shape.Lanes)
            {
                for (int i = 0; i < lane.Count; i++)
                {
                    lane[i] += move;
                }
            }
        }
        {
            shape.shape.ApplyOffset(move);
            foreach (var z in shape.zones)
            {
                z.shape.ApplyOffset(move);
                foreach (var b in z.buildings)
                {
                    b.ApplyOffset(move);
                }
            }
        }
        foreach (var e in ZoneEntities.SelectMany(z => z.AllProps))
        {
            e.Position += move.ToVector2();
        }

        {
            // Grid offset converted to world units on x/z. With a cell size of 2, (-12, -8)
            // becomes (-24, 0, -16).
            var dif = new Vector3(move.x, 0f, move.y) * B.ABC.GridCellSize;
            R.game.Dungeon.gameObject.transform.position += dif;
            // Characters without an Instance are removed from Characters first. The loop that
            // follows iterates AllCharacters, which can still contain some without an Instance;
            // those get their entity position set from StartPos instead, and an error is logged.
            squad.Characters.Where(c => c.Instance == null).ToList().ForEach(c =>
            {
                squad.RemoveCharacter(c);
            });
            foreach (var c in squad.AllCharacters)
            {
                if (c.Instance != null)
                {
                    c.Instance.TeleportTo(c.InstancePos + dif);
                }
                else
                {
                    c.SetEntityPos(c.StartPos + dif);
                    Logger.e("Error! character have no Instance");
                }
            }
        }
    }
    public bool HasNextZone()
    {
        // IndexOf returns -1 when the current zone's shape is not listed, which makes the result
        // true whenever any zones exist.
        var index = shape.zones.IndexOf(CurrentZone.Shape);
        return index + 1 < shape.zones.Count;
    }
    /// <summary>
    /// Call only after HasNextZone returns true; otherwise index + 1 is out of range. In
    /// multiplayer, the new zone index is also stored in the Photon session.
    /// </summary>
    public void SetNextZone()
    {
        var index = shape.zones.IndexOf(CurrentZone.Shape);
        SetCurrentZone(shape.zones[index + 1].entity);
        if (MainMenuScene.MultiplayerSelected)
        {
            PhotonConnection.instance.SetZoneInCurrentSession(index + 1);
        }
    }
}
