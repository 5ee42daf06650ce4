using System;
using System.Collections;
using System.Collections.Generic;
using Balance;
using DungeonArchitect;
using System.Linq;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// Lays out the base on the grid. Zones stand side by side along x, bottoms at y 0, each joined to
/// the next by a door on their shared border at the street row. Buildings are rectangles in a zone,
/// split into rooms; neighbouring rooms are joined by doors so every room can be reached, and each
/// building gets outside doors and windows. Lanes run from every outside door to the street.
/// </summary>
public class ShapeGenerator
{
    static readonly string[] RoomLayers = { "Room1", "Room2", "Room3", "Room4" };
    const string OutsideLayer = "Default";
    const int PlaceAttempts = 500;

    readonly ArcticBaseEntity world;
    readonly ArcticBaseConfig config;

    public GameplayGenerator gameplayGenerator;

    public ShapeGenerator(ArcticBaseEntity world, ArcticBaseConfig config)
    {
        this.world = world;
        this.config = config;
    }

    /// <summary>
    /// Lays out one zone per config of the list, in order, then builds the entities on the shapes
    /// and hands each zone to the gameplay generator. A zone that can't hold its buildings fails
    /// the generation through GenLog and ends it.
    /// </summary>
    public IEnumerator Generate(ZoneList zoneList, Random rand, PMRandom als)
    {
        // The builder's stream starts from the configured seed, which is 0 for every game that doesn't force one; the
        // seed chosen for this game is what makes one base differ from another, and a regenerated one from the failed.
        rand = new StateRandom(unchecked((int)R.Seed ^ rand.Next()), "ShapeGenerator.Generate");
        this.world.ResetModel();
        var layouts = zoneList.Zones.Select(LayoutOf).ToList();
        if (!LayoutBase(this.world.shape, layouts, rand))
        {
            yield break;
        }

        for (int i = 0; i < zoneList.Zones.Count; i++)
        {
            var zoneConfig = zoneList.Zones[i];
            var zoneShape = this.world.shape.zones[i];
            zoneShape.config = zoneConfig;
            zoneShape.Inspection = new GameObject("Zone " + zoneConfig.name);
            zoneShape.Inspection.transform.SetParent(R.game.Dungeon.transform, false);
            zoneShape.hiddenZoneInspection = new GameObject("Hidden zone " + zoneConfig.name);
            zoneShape.hiddenZoneInspection.transform.SetParent(R.game.Dungeon.transform, false);

            var zone = new ZoneEntity(zoneShape, new AnomalyScale(zoneConfig.AnomalyScale));
            this.world.ZoneEntities.Add(zone);
            for (int b = 0; b < zoneShape.buildings.Count; b++)
            {
                var buildingShape = zoneShape.buildings[b];
                var building = new BuildingEntity { Name = string.Format("{0} {1}", zoneConfig.name, b), Shape = buildingShape };
                buildingShape.entity = building;
                foreach (var roomShape in buildingShape.rooms)
                {
                    roomShape.tag = zoneConfig.RoomTags.Length > 0 ? zoneConfig.RoomTags[rand.Next(zoneConfig.RoomTags.Length)] : null;
                    building.Rooms.Add(new RoomEntity(roomShape));
                }
                var street = new GridShape(buildingShape.border);
                street.Extrude(-1);
                buildingShape.street = new RoomShape(street, null);
                building.StreetRoom = new RoomEntity(buildingShape.street);
                this.world.AddBuilding(building, zone);
                building.StreetRoom.Building = building;
            }

            this.gameplayGenerator.Generate(zone, rand);
            GenLog.Event("Zone {0} ({1}): {2} buildings, {3} rooms", i, zoneConfig.name, zone.Buildings.Count, zone.Rooms.Count);
            LoadingScreen.UpdateProgress((i + 1f) / zoneList.Zones.Count);
            yield return null;
        }

        this.gameplayGenerator.PlaceSquad(this.world.ZoneEntities[0]);
        GenLog.Done();
    }

    static ZoneLayout LayoutOf(ArcticZoneConfig config)
    {
        return new ZoneLayout
        {
            width = config.Width,
            height = config.Height,
            buildingCount = config.BuildingCount,
            minBuildingSide = config.MinBuildingSide,
            maxBuildingSide = config.MaxBuildingSide,
            buildingGap = config.BuildingGap,
            minRoomSide = config.MinRoomSide,
            maxRoomSide = config.MaxRoomSide,
            extraDoorChance = config.ExtraDoorChance,
            outsideDoorCount = config.OutsideDoorCount,
            windowChance = config.WindowChance,
            blockerWidth = config.BlockerWidth,
            blockerHeight = config.BlockerHeight
        };
    }

    /// <summary>
    /// Lights in a room light its own room layer and everything that is in no room; lights outside
    /// leave every room layer out.
    /// </summary>
    public static int GetRoomLightMask(RoomShape room)
    {
        int rooms = LayerMask.GetMask(RoomLayers);
        if (room == null)
        {
            return ~rooms;
        }
        return ~rooms | LayerMask.GetMask(GetCharRoomLayer(room));
    }

    /// <summary>
    /// The layer of a character in the room, so only that room's lights reach it.
    /// </summary>
    public static string GetCharRoomLayer(RoomShape room)
    {
        return room == null ? OutsideLayer : RoomLayers[room.lightLayer % RoomLayers.Length];
    }

    class ZoneLayout
    {
        public int width;
        public int height;
        public int buildingCount;
        public int minBuildingSide;
        public int maxBuildingSide;
        public int buildingGap;
        public int minRoomSide;
        public int maxRoomSide;
        public float extraDoorChance;
        public int outsideDoorCount;
        public float windowChance;
        public int blockerWidth;
        public int blockerHeight;
    }

    /// <summary>
    /// Lays out all zones in order. False, with the reason in GenLog, when a zone can't hold its
    /// buildings.
    /// </summary>
    static bool LayoutBase(ArcticBaseShape baseShape, IList<ZoneLayout> layouts, Random rand)
    {
        int streetRow = layouts.Min(layout => layout.height) / 2;
        int x = 0;
        var outline = new List<Vector2Int> { new Vector2Int(0, 0) };
        for (int i = 0; i < layouts.Count; i++)
        {
            var layout = layouts[i];
            var zone = new ZoneShape(RectShape(x, 0, layout.width, layout.height));
            if (!LayoutZone(zone, layout, x, streetRow, i + 1 < layouts.Count, rand))
            {
                GenLog.Fail("Zone {0}: only {1} of {2} buildings fit", i, zone.buildings.Count, layout.buildingCount);
                return false;
            }
            baseShape.zones.Add(zone);

            outline.Add(new Vector2Int(x, layout.height));
            outline.Add(new Vector2Int(x + layout.width, layout.height));
            x += layout.width;

            if (i > 0)
            {
                var door = new DoorShape(baseShape.zones[i - 1].shape, zone.shape, new Vector2Int(x - layout.width, streetRow), GridAnchor.Right);
                door.blockerWidth = layout.blockerWidth;
                door.blockerHeight = layout.blockerHeight;
                baseShape.shape.roomConections.Add(door);
            }
        }
        outline.Add(new Vector2Int(x, 0));
        baseShape.shape.border = new GridShape(outline);
        return true;
    }

    /// <summary>
    /// Places the buildings clear of the street band and, when the zone has an exit, of the exit
    /// door's blocker, which stands inside the zone.
    /// </summary>
    static bool LayoutZone(ZoneShape zone, ZoneLayout layout, int x0, int streetRow, bool hasExit, Random rand)
    {
        int margin = layout.buildingGap;
        var placed = new List<Rect>();
        var reserved = new List<Rect> { new Rect(x0, streetRow - 1, layout.width, 3) };
        if (hasExit)
        {
            int half = layout.blockerWidth / 2 + 1;
            reserved.Add(new Rect(x0 + layout.width - layout.blockerHeight - 1, streetRow - half, layout.blockerHeight + 1, 2 * half + 1));
        }
        for (int b = 0; b < layout.buildingCount; b++)
        {
            bool found = false;
            for (int attempt = 0; attempt < PlaceAttempts && !found; attempt++)
            {
                int w = rand.Next(layout.minBuildingSide, layout.maxBuildingSide + 1);
                int h = rand.Next(layout.minBuildingSide, layout.maxBuildingSide + 1);
                if (w + 2 * margin > layout.width || h + 2 * margin > layout.height)
                {
                    continue;
                }

                var rect = new Rect(x0 + rand.Next(margin, layout.width - margin - w + 1), rand.Next(margin, layout.height - margin - h + 1), w, h);
                if (reserved.Any(other => Overlaps(other, rect, 0)) || placed.Any(other => Overlaps(other, rect, layout.buildingGap)))
                {
                    continue;
                }

                placed.Add(rect);
                var building = LayoutBuilding(rect, layout, rand);
                building.zone = zone;
                zone.buildings.Add(building);
                found = true;
            }
            if (!found)
            {
                return false;
            }
        }

        var street = new List<Vector2Int>();
        for (int x = x0; x < x0 + layout.width; x++)
        {
            street.Add(new Vector2Int(x, streetRow));
        }
        zone.Lanes.Add(street);

        var bounds = zone.shape.border.GetBounds();
        foreach (var building in zone.buildings)
        {
            foreach (var door in building.roomConections.Where(d => d.roomB == null))
            {
                zone.Lanes.Add(FindLane(OutsideCell(door), streetRow, bounds, placed));
            }
        }
        return true;
    }

    /// <summary>
    /// Splits the building into rooms, joins them and adds outside doors and windows.
    /// </summary>
    static BuildingShape LayoutBuilding(Rect rect, ZoneLayout layout, Random rand)
    {
        var building = new BuildingShape(RectShape(rect));
        var rects = new List<Rect>();
        SplitRooms(rect, layout.minRoomSide, layout.maxRoomSide, rand, rects);
        foreach (var r in rects)
        {
            building.rooms.Add(new RoomShape(RectShape(r), null));
        }

        ConnectRooms(building, rects, layout.extraDoorChance, rand);
        AddOutsideDoors(building, layout.outsideDoorCount, rand);
        AddWindows(building, layout.windowChance, rand);
        ColorRooms(building);
        return building;
    }

    static void SplitRooms(Rect rect, int minSide, int maxSide, Random rand, List<Rect> result)
    {
        int w = (int)rect.width;
        int h = (int)rect.height;
        bool splitX = w >= h;
        int side = splitX ? w : h;
        if (side <= maxSide || side < 2 * minSide)
        {
            result.Add(rect);
            return;
        }

        int cut = rand.Next(minSide, side - minSide + 1);
        if (splitX)
        {
            SplitRooms(new Rect(rect.x, rect.y, cut, h), minSide, maxSide, rand, result);
            SplitRooms(new Rect(rect.x + cut, rect.y, w - cut, h), minSide, maxSide, rand, result);
        }
        else
        {
            SplitRooms(new Rect(rect.x, rect.y, w, cut), minSide, maxSide, rand, result);
            SplitRooms(new Rect(rect.x, rect.y + cut, w, h - cut), minSide, maxSide, rand, result);
        }
    }

    /// <summary>
    /// A random spanning tree over the rooms that share a wall, preferring walls long enough for a
    /// door away from the corners, then extra doors on the other long shared walls.
    /// </summary>
    static void ConnectRooms(BuildingShape building, List<Rect> rects, float extraDoorChance, Random rand)
    {
        var pairs = new List<KeyValuePair<int, int>>();
        for (int i = 0; i < rects.Count; i++)
        {
            for (int j = i + 1; j < rects.Count; j++)
            {
                if (SharedWall(rects[i], rects[j]) != null)
                {
                    pairs.Add(new KeyValuePair<int, int>(i, j));
                }
            }
        }
        Shuffle(pairs, rand);
        pairs = pairs.OrderByDescending(p => SharedWall(rects[p.Key], rects[p.Value]).Value.Length >= 3).ToList();

        var group = Enumerable.Range(0, rects.Count).ToArray();
        foreach (var pair in pairs)
        {
            int a = Root(group, pair.Key);
            int b = Root(group, pair.Value);
            var wall = SharedWall(rects[pair.Key], rects[pair.Value]).Value;
            if (a != b)
            {
                group[a] = b;
            }
            else if (wall.Length < 3 || rand.NextDouble() >= extraDoorChance)
            {
                continue;
            }

            int length = wall.Length;
            int step = length >= 3 ? rand.Next(1, length - 1) : rand.Next(length);
            var position = wall.Min + (wall.IsGridLineX ? new Vector2Int(0, 1) : new Vector2Int(1, 0)) * step;
            building.roomConections.Add(new DoorShape(building.rooms[pair.Key], building.rooms[pair.Value], position, wall.anchor));
        }
    }

    static void AddOutsideDoors(BuildingShape building, int count, Random rand)
    {
        var lines = building.border.GetGridLines().Where(line => line.Length >= 3).ToList();
        for (int d = 0; d < count && lines.Count > 0; d++)
        {
            for (int attempt = 0; attempt < PlaceAttempts; attempt++)
            {
                var line = lines[rand.Next(lines.Count)];
                var position = line.Min + Along(line) * rand.Next(1, line.Length - 1);
                if (building.roomConections.Any(door => door.roomB == null && IsNear(door, position, line.anchor)))
                {
                    continue;
                }

                var inside = InsideCell(position, line.anchor);
                var room = building.rooms.First(r => r.border.ContainsPoint(inside + new Vector2(0.5f, 0.5f)));
                building.roomConections.Add(new DoorShape(room, null, position, line.anchor));
                break;
            }
        }
    }

    static void AddWindows(BuildingShape building, float chance, Random rand)
    {
        foreach (var line in building.border.GetGridLines())
        {
            for (int i = 1; i < line.Length - 1; i++)
            {
                var position = line.Min + Along(line) * i;
                if (rand.NextDouble() < chance && !building.roomConections.Any(door => IsNear(door, position, line.anchor)))
                {
                    building.windows.Add(new WindowShape(position, line.anchor));
                }
            }
        }
    }

    /// <summary>
    /// Gives neighbouring rooms different light layers where the layers allow it.
    /// </summary>
    static void ColorRooms(BuildingShape building)
    {
        for (int i = 0; i < building.rooms.Count; i++)
        {
            var room = building.rooms[i];
            var used = building.rooms.Take(i)
                .Where(other => Touches(room, other))
                .Select(other => other.lightLayer)
                .ToList();
            room.lightLayer = Enumerable.Range(0, RoomLayers.Length).OrderBy(layer => used.Count(u => u == layer)).First();
        }
    }

    /// <summary>
    /// The shortest path of free cells from start to the street row, found breadth first with a
    /// fixed neighbour order so the same layout gives the same lane.
    /// </summary>
    static List<Vector2Int> FindLane(Vector2Int start, int streetRow, Rect zoneBounds, List<Rect> buildings)
    {
        var directions = new[] { new Vector2Int(0, 1), new Vector2Int(0, -1), new Vector2Int(1, 0), new Vector2Int(-1, 0) };
        var previous = new Dictionary<Vector2Int, Vector2Int> { { start, start } };
        var queue = new Queue<Vector2Int>();
        queue.Enqueue(start);
        while (queue.Count > 0)
        {
            var cell = queue.Dequeue();
            if (cell.y == streetRow)
            {
                var lane = new List<Vector2Int>();
                for (var c = cell; c != start; c = previous[c])
                {
                    lane.Add(c);
                }
                lane.Add(start);
                lane.Reverse();
                return lane;
            }

            foreach (var direction in directions)
            {
                var next = cell + direction;
                var center = next + new Vector2(0.5f, 0.5f);
                if (previous.ContainsKey(next) || !zoneBounds.Contains(center) || buildings.Any(b => b.Contains(center)))
                {
                    continue;
                }
                previous.Add(next, cell);
                queue.Enqueue(next);
            }
        }
        return new List<Vector2Int> { start };
    }

    static GridShape RectShape(Rect rect)
    {
        return RectShape((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height);
    }

    static GridShape RectShape(int x, int y, int width, int height)
    {
        return new GridShape(new[]
        {
            new Vector2Int(x, y),
            new Vector2Int(x, y + height),
            new Vector2Int(x + width, y + height),
            new Vector2Int(x + width, y)
        });
    }

    static bool Overlaps(Rect a, Rect b, int gap)
    {
        return a.xMin < b.xMax + gap && b.xMin < a.xMax + gap && a.yMin < b.yMax + gap && b.yMin < a.yMax + gap;
    }

    static bool Touches(RoomShape a, RoomShape b)
    {
        var ra = a.border.GetBounds();
        var rb = b.border.GetBounds();
        return ra.xMin <= rb.xMax && rb.xMin <= ra.xMax && ra.yMin <= rb.yMax && rb.yMin <= ra.yMax;
    }

    /// <summary>
    /// The wall two rooms share, with the anchor of a's side, or null when they share none.
    /// </summary>
    static GridLine? SharedWall(Rect a, Rect b)
    {
        if (a.xMax == b.xMin || b.xMax == a.xMin)
        {
            int x = (int)(a.xMax == b.xMin ? a.xMax : a.xMin);
            int from = (int)Mathf.Max(a.yMin, b.yMin);
            int to = (int)Mathf.Min(a.yMax, b.yMax);
            if (to > from)
            {
                return new GridLine(new Vector2Int(x, from), new Vector2Int(x, to), a.xMax == b.xMin ? GridAnchor.Right : GridAnchor.Left);
            }
        }
        if (a.yMax == b.yMin || b.yMax == a.yMin)
        {
            int y = (int)(a.yMax == b.yMin ? a.yMax : a.yMin);
            int from = (int)Mathf.Max(a.xMin, b.xMin);
            int to = (int)Mathf.Min(a.xMax, b.xMax);
            if (to > from)
            {
                return new GridLine(new Vector2Int(from, y), new Vector2Int(to, y), a.yMax == b.yMin ? GridAnchor.Up : GridAnchor.Down);
            }
        }
        return null;
    }

    static Vector2Int Along(GridLine line)
    {
        return line.IsGridLineX ? new Vector2Int(0, 1) : new Vector2Int(1, 0);
    }

    /// <summary>
    /// True when the door is on the same wall line within one cell of position.
    /// </summary>
    static bool IsNear(DoorShape door, Vector2Int position, GridAnchor anchor)
    {
        var d = door.gridPosition - position;
        return GridShape.IsSameAnchor(door.anchor, anchor) && Mathf.Abs(d.x) + Mathf.Abs(d.y) <= 1
            && (GridShape.GridAnchorToDirection(anchor).x != 0 ? d.x == 0 : d.y == 0);
    }

    /// <summary>
    /// The cell behind the wall segment starting at position, on the inside of an anchor side.
    /// </summary>
    static Vector2Int InsideCell(Vector2Int position, GridAnchor anchor)
    {
        var direction = GridShape.GridAnchorToDirection(anchor);
        return new Vector2Int(direction.x > 0 ? position.x - 1 : position.x, direction.y > 0 ? position.y - 1 : position.y);
    }

    /// <summary>
    /// The cell in front of an outside door.
    /// </summary>
    static Vector2Int OutsideCell(DoorShape door)
    {
        var direction = GridShape.GridAnchorToDirection(door.anchor);
        return new Vector2Int(direction.x < 0 ? door.gridPosition.x - 1 : door.gridPosition.x, direction.y < 0 ? door.gridPosition.y - 1 : door.gridPosition.y);
    }

    static int Root(int[] group, int i)
    {
        while (group[i] != i)
        {
            i = group[i];
        }
        return i;
    }

    static void Shuffle<T>(List<T> list, Random rand)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = rand.Next(i + 1);
            var t = list[i];
            list[i] = list[j];
            list[j] = t;
        }
    }
}
