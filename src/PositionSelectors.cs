/*
 * Strategies that pick a world position from a System.Random and an optional set of rooms.
 * Room-based selectors filter candidate rooms through an IRoomSelector and sample random points
 * inside a room or around a chosen prop. They reject points whose sphere overlaps prop colliders,
 * up to an attempt limit. When every try fails they log an error and fall back to a random room's
 * centre. Building-based selectors pick a building, then a point beside a random outside door or
 * on the building's contour extruded by offset, scaled by the grid cell size. All of them add
 * positionOffset, and the simple one returns it alone.
 */
using System.Collections.Generic;
using FullInspector;
using UniLinq;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// currentZone limits the search to the current zone instead of the whole world.
/// </summary>
public abstract class IPositionSelector
{
    protected IPositionSelector()
    {
    }

    [SerializeField]
    protected Vector3 positionOffset;
    [SerializeField]
    protected bool currentZone;
    public abstract Vector3 GetPosition(Random rand, IEnumerable<RoomEntity> rooms = null);
}

public class SimplePositionSelector : IPositionSelector
{
    public override Vector3 GetPosition(Random rand, IEnumerable<RoomEntity> inRooms = null)
    {
        // Ignores both rand and the rooms.
        return positionOffset;
    }
}

public abstract class PositionInRoom : IPositionSelector
{
    protected PositionInRoom()
    {
    }

    [SerializeField]
    protected IRoomSelector roomSelector;
    [SerializeField]
    private bool customAttemptsCount;
    [InspectorShowIf("customAttemptsCount")]
    [SerializeField]
    private int attemptCounts;

    [SerializeField]
    protected Vector2 wallOffset = Vector2.one;

    [SerializeField]
    protected float freePlaceRadius = 0.35f;

    protected int AttemptsCount
    {
        get
        {
            // Uses the indoor config's shared attempt count unless a custom count is enabled.
            return customAttemptsCount ? attemptCounts : B.ABC.IndoorConfig.AttempsCount;
        }
    }

    protected IEnumerable<RoomEntity> GetRooms(Random rand, IEnumerable<RoomEntity> inRooms = null)
    {
        // Null input defaults to the current zone's rooms or to all rooms, per currentZone.
        inRooms = inRooms ?? (currentZone ? R.game.world.CurrentZone.Rooms : R.game.world.AllRooms);
        return roomSelector.GetRooms(inRooms);
    }

    protected Vector3 GetRandomWorldPosInRoom(RoomEntity room, Random rand)
    {
        var localTilePos = room.Shape.border.GetRandomPointIn(rand, wallOffset);
        var wordPos = B.ABC.ToWorld(localTilePos, 0);
        return wordPos;
    }

    protected bool IsIntersectProps(Vector3 worldPos, IEnumerable<Collider> colliders)
    {
        // Gathers every collider within freePlaceRadius (0.35 by default) of the point and lets
        // IsIntersect test them against the given colliders.
        var collisionHolders = Physics.OverlapSphere(worldPos, freePlaceRadius);
        return collisionHolders.IsIntersect(colliders);
    }

    protected Vector3 GetCenterOfRandomRoom(Random rand, IEnumerable<RoomEntity> inRooms = null)
    {
        // This fallback always logs an error first, because reaching it means no proper position
        // was found.
        LogModule<LogModuleConfigs.Global>.e("Impossible to find position for {0} with {1}! Center of some room returned.", ToString(), roomSelector.ToString());
        // With no input this uses the current zone's rooms, whatever currentZone says.
        var rooms = inRooms ?? R.game.world.CurrentZone.Rooms;
        // If the choice from the given rooms yields null, a room from the current zone is used
        // instead.
        var room = rooms.RandomChoice(rand) ?? R.game.world.CurrentZone.Rooms.RandomChoice(rand);
        var localTilePos = room.Shape.border.CenterFloat;
        var wordPos = B.ABC.ToWorld(localTilePos) + positionOffset;
        return wordPos;
    }
}

public class PositionInRoomSelector : PositionInRoom
{
    public override Vector3 GetPosition(Random rand, IEnumerable<RoomEntity> inRooms = null)
    {
        // Rooms are tried in the order the room selector returns them; the first room with a free
        // point wins.
        foreach (var room in GetRooms(rand, inRooms))
        {
            var pos = GetRandomPosition(room, rand);
            if (pos != null)
            {
                return pos.Value + positionOffset;
            }
        }

        return GetCenterOfRandomRoom(rand, inRooms);
    }

    private Vector3? GetRandomPosition(RoomEntity room, Random rand)
    {
        // OfType drops any Bounds that is not a Collider, so only collider bounds can block a
        // point.
        var propsColliders = room.Props.Select(props => props.Instance.Bounds).OfType<Collider>();

        // Samples up to AttemptsCount points; a count of 0 or less tries none and returns null.
        for (int attempt = AttemptsCount; attempt > 0; attempt--)
        {
            var worldPos = GetRandomWorldPosInRoom(room, rand);
            var isIntersect = IsIntersectProps(worldPos, propsColliders);
            if (!isIntersect)
            {
                return worldPos;
            }
        }

        return null;
    }
}

public class PositionNearPropSelector : PositionInRoom
{
    [SerializeField]
    private ITaskHolderSelector propSelector;
    [SerializeField]
    private bool inInteractionPoint;
    [InspectorHideIf("inInteractionPoint")]
    [SerializeField]
    private Range<float> distance;

    public override Vector3 GetPosition(Random rand, IEnumerable<RoomEntity> inRooms = null)
    {
        inRooms = inRooms ?? (currentZone ? R.game.world.CurrentZone.Rooms : R.game.world.AllRooms);
        var rooms = roomSelector.GetRooms(inRooms);
        // With no matching rooms it falls back at once.
        if (!rooms.Any())
        {
            return GetCenterOfRandomRoom(rand, inRooms);
        }
        var tasksHolders = rooms
            .SelectMany(room => room.Props)
            .Select(prop => (ITaskHolder)prop);
        tasksHolders = propSelector.GetTaskHolders(tasksHolders);
        foreach (ITaskHolder holder in tasksHolders)
        {
            if (inInteractionPoint)
            {
                // Only PropsEntity holders qualify here; the first one found returns a random
                // interaction point, and holders of other kinds are skipped.
                if (holder is PropsEntity)
                {
                    return (holder as PropsEntity).Instance.GetAllInteractionPoints().RandomChoice(rand).transform.position + positionOffset;
                }
            }
            else
            {
                var pos = CalculatePositionNearProps(holder, rand);
                if (pos != null)
                {
                    return pos.Value + positionOffset;
                }
            }
        }

        return GetCenterOfRandomRoom(rand, inRooms);
    }

    private Vector3? CalculatePositionNearProps(ITaskHolder holder, Random rand)
    {
        for (int attempt = AttemptsCount; attempt > 0; attempt--)
        {
            // Random direction in the horizontal plane, with distance uniform between distance.min
            // and distance.max: min 1, max 3 and a draw of 0.5 give 2 units from the holder.
            float angle = (float)rand.NextFloat() * 2 * Mathf.PI;
            var direction = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
            var worldPos = holder.InstancePos + direction * (distance.min + (distance.max - distance.min) * (float)rand.NextFloat());
            var room = holder.room;
            // The holder itself is excluded so its own collider does not block points beside it.
            var propsColliders = room.Props.Except(Enumerable.Repeat((PropsEntity)holder, 1)).Select(p => p.Instance.Bounds).OfType<Collider>();
            // The point must fall in the holder's room and be clear of the room's other props.
            if (R.game.world.GetRoomByPoint(worldPos, false) == room && !IsIntersectProps(worldPos, propsColliders))
                return ((Vector3?)worldPos);
        }

        return (Vector3?)null;
    }
}

public abstract class PositionNearBuilding : IPositionSelector
{
    protected PositionNearBuilding()
    {
    }

    [SerializeField]
    protected bool nearDoor;

    /// <summary>
    /// Fixed at -1; it is the extrusion amount on the wall path and the shift along the door line's
    /// perpendicular.
    /// </summary>
    private int offset = -1;

    protected Vector3? GetPositionNearBuilding(BuildingShape shape, Random rand)
    {
        var localPos = nearDoor ? GetPositionNearDoor(shape, rand) : GetPositionNearWall(shape, rand);
        // Vector2.zero is the failure marker returned by the door path.
        if (localPos == Vector2.zero)
        {
            return null;
        }
        // Grid x and y map to world x and z scaled by the cell size: (3,4) with cell size 2 gives
        // (6,0,8) before the offset.
        var personPos = new Vector3(localPos.x, 0, localPos.y) * B.worldGeneration.ArcticBaseConfig.GridCellSize + positionOffset;
        return personPos;
    }

    private Vector2 GetPositionNearDoor(BuildingShape building, Random rand)
    {
        var doors = building.entity.OutsideDoors.ToList();
        var randomDoor = doors.RandomChoice(rand);
        // Finds the border line that holds the door; if none does, the door path reports failure.
        var contains = building.border.FindLineByPoint(randomDoor.Position);
        if (contains == null)
        {
            return Vector2.zero;
        }
        var line = (GridLine)contains;
        // Unit direction along the line; (y, -x) turns it a quarter turn. For a line from (0,0) to
        // (4,0) that gives (0,-1), and times offset -1 it gives (0,1).
        var normal = (line.end.ToVector2() - line.start.ToVector2()).normalized;

        return (line.GetRandomPointOnLine(rand) + new Vector2(normal.y, -normal.x) * offset);
    }

    private Vector2 GetPositionNearWall(BuildingShape building, Random rand)
    {
        // Builds a GridShape from the border, extrudes it by offset and samples a point on the
        // result.
        var contour = new GridShape(building.border);
        contour.Extrude(offset);
        return contour.GetRandomPointOn(rand);
    }
}

public class PositionNearBuildingByRoomSelector : PositionNearBuilding
{
    [SerializeField]
    private IRoomSelector selector;

    public override Vector3 GetPosition(Random rand, IEnumerable<RoomEntity> inRooms = null)
    {
        var buildings = currentZone ? R.game.world.CurrentZone.Buildings : R.game.world.Buildings;
        // Starts at a random building and wraps round, so each building is checked once: with 5
        // buildings and a start of 3, the order is 3, 4, 0, 1, 2.
        var offset = rand.Next(buildings.Count);
        for (var i = 0; i < buildings.Count; i++)
        {
            var building = buildings[(offset + i) % buildings.Count];
            // A building qualifies when the room selector keeps at least one of its rooms.
            if (selector.GetRooms(building.Rooms).Any())
            {
                var nullablePos = GetPositionNearBuilding(building.Shape, rand);
                if (nullablePos != null)
                {
                    return nullablePos.Value;
                }
            }
        }
        LogModule<LogModuleConfigs.Global>.e("No suitable buildings found for {0} with selector {1}! Random building returned.", ToString(), selector.ToString());
        // This fallback ignores the selector and uses any building.
        return GetPositionNearBuilding(buildings.RandomChoice(rand).Shape, rand).Value;
    }
}

public class PositionNearBuildingSelector : PositionNearBuilding
{
    [SerializeField]
    private int index;

    public override Vector3 GetPosition(Random rand, IEnumerable<RoomEntity> inRooms = null)
    {
        // Reads the current zone's building shapes, or those of the world's first zone when
        // currentZone is false.
        var buildings = (currentZone ? R.game.world.CurrentZone.Shape : R.game.world.shape.zones[0]).buildings;
        // An out-of-range index yields null and goes to the logged fallback.
        var buildingShape = buildings.ElementAtOrDefault(index);
        if (buildingShape != null)
        {
            var nullablePos = GetPositionNearBuilding(buildingShape, rand);
            if (nullablePos != null)
            {
                return nullablePos.Value;
            }
        }
        LogModule<LogModuleConfigs.Global>.e("No suitable buildings found for {0} with index {1}! Random building returned.", ToString(), index.ToString());
        return GetPositionNearBuilding(buildings.RandomChoice(rand), rand).Value;
    }
}
