/*
 * Turns a generated arctic base into Dungeon Architect markers. BuildDungeon picks the seed and
 * zone index, and Build runs ShapeGenerator as a coroutine while a second coroutine reloads the
 * "world" scene whenever GenLog reports a failure. When EmitMarkers runs, EmitMarkersEntity walks
 * buildings, rooms, props, zone borders, lanes, predefined objects, snow ground, blockers,
 * entrances and characters, and emits named markers for wall segments, floor and roof cells, and
 * props. The floors dictionary ties these passes together: building floors and the ring around
 * each building are recorded first, door blockers and lanes then claim free cells, and
 * BuildSnowGround reads the recorded type to skip a cell or choose its parent. The zonesBorders
 * set carries door openings and already-fenced segments from one zone to the next, so the call
 * order in EmitMarkersEntity matters.
 */
using DungeonArchitect;
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = System.Random;
using Range = UnityEngine.Random;
using Randomm = System.Random;
using Graph = System.Collections.Generic.Dictionary<DungeonArchitect.GridPos, System.Collections.Generic.List<DungeonArchitect.GridPos>>;
using Balance;

public class ArcticBaseDungeonBuilder : DungeonBuilder
{
	/// <summary>
	/// Marker names passed to EmitMarker. GROUND and the OUTSIDE_ and INSIDE_ wall names can get a
	/// tag suffix from GetMarkerForTag, and PREDEFINED_OBJECT and PREDEFINED_SCENE get an item
	/// appended to them.
	/// </summary>
	public const string GROUND = "Ground";
	public const string GROUND_AROUND_BUILDING = "GroundAroundBuilding";
	public const string GROUND_STREET = "GroundStreet";
	public const string ROOF = "Roof";
	public const string ROOF_SNOW = "RoofSnow";
    public const string SNOW_GROUND = "Snow ground";
    public const string SNOW_CORNER = "SnowCorner";
    public const string ZONE_BORDER = "ZoneBorder";
    public const string CHARACTER_POSITION = "CharacterPosition";
	public const string NO_MARKER = "No markers";

	public const string OUTSIDE_WALL_CORNER = "OutsideWallCorner";
	public const string OUTSIDE_WALL = "OutsideWall";
	public const string OUTSIDE_WALL_DECOR = "OutsideWallDeco";
	public const string OUTSIDE_DOOR = "OutsideDoor";
    public const string OUTSIDE_WINDOW = "CustomOutWin";

    public const string INSIDE_WALL = "Wall";
	public const string INSIDE_WALL_DECOR = "WallDeco";
	public const string INSIDE_DOOR = "Door";
    public const string INSIDE_WINDOW = "CustomInWin";
    public const string PREDEFINED_OBJECT = "PredefinedObject";
    public const string PREDEFINED_SCENE = "PredefinedScene";


    /// <summary>
    /// Records what occupies a grid cell in floors. BuildSnowGround skips cells marked
    /// UnderBlocker, AroundBlocker or Snow, and places snow for UnderBuilding, Lane and
    /// AroundBuilding cells under their zone's hiddenZoneInspection.
    /// </summary>
    private enum FloorType
    {
	    UnderBuilding,
        UnderBlocker,
        AroundBuilding,
        AroundBlocker,
        Snow,
        Lane
    }

    private Balance.ArcticBaseConfig config;
	private ArcticBaseEntity world;
    private ShapeGenerator shapeGen;
    /// <summary>
    /// Keyed by grid cell. The first pass to claim a cell sets its type, and later passes check
    /// ContainsKey before claiming one, except BuildFloor, whose Add throws on a cell that is
    /// already present.
    /// </summary>
    private Dictionary<Vector2Int, FloorType> floors = new Dictionary<Vector2Int, FloorType>();
    /// <summary>
    /// Pairs of grid position and orientation flag. Door openings are added before border lines are
    /// walked, and each fenced segment is added after it is emitted, so a segment shared by two
    /// zones gets only one fence marker.
    /// </summary>
    private HashSet<KeyValuePair<Vector2Int, bool>> zonesBorders = new HashSet<KeyValuePair<Vector2Int, bool>>();
    /// <summary>
    /// Holds the "Colliders" container that BuildZoneBorders creates for each zone.
    /// </summary>
    private List<GameObject> zoneBorderColliders = new List<GameObject>();
    /// <summary>
    /// Static, so it survives the scene reload in ReloadWhenFail. In multiplayer it is added to the
    /// seed, which shifts the zone index on each retry. It is reset to 0 once a generation finishes
    /// without failing.
    /// </summary>
    private static int restartCount;

    /// <summary>
    /// Converts grid units to world units, and falls back to 1 before a config is set.
    /// </summary>
    private float GridToMeshScale {
		get { return config != null ? config.GridCellSize : 1; }
	}
	
	/// <summary>
	/// Row-major cell id. Example: GridCount 100 and cell (3, 7) give 307. Ids are distinct only
	/// while j stays in 0..GridCount-1.
	/// </summary>
	private int GetGridId (int i, int j)
	{
		return i * config.GridCount + j;
	}

	/// <summary>
	/// Passes config and model to the base BuildDungeon, then keeps typed references. The casts use
	/// "as", so a config or model of another type leaves the field null. The GameplayGenerator is
	/// given the same world, config, als and shapeGen, so both generators work on one shared state.
	/// </summary>
	public void SetEntityConfig (IDungeonConfig config, IDungeonModel model)
	{
		base.BuildDungeon (config, model);
		world = model as ArcticBaseEntity;
		this.config = config as Balance.ArcticBaseConfig;
        shapeGen = new ShapeGenerator (world, this.config);
	    shapeGen.gameplayGenerator = new GameplayGenerator(world, this.config, als, shapeGen);
    }

    /// <summary>
    /// Chooses the seed and SelectedZone.index before any generation runs. When the dungeon was
    /// loaded, both branches leave R.Seed and the zone index untouched. GetCommonZoneCount must be
    /// non-zero, because seed % count with a zero count throws.
    /// </summary>
    public override void BuildDungeon(IDungeonConfig config, IDungeonModel model)
    {
        GenLog.Init();
        uint seed = R.Seed;
        this.config = config as Balance.ArcticBaseConfig;

        if (MainMenuScene.MultiplayerSelected)
        {
			if (!R.game.Dungeon.wasLoaded)
			{
				var count = (uint)this.config.GetCommonZoneCount ();
				
				if (PhotonConnection.instance.isSeedRandom && this.config.SelectedZone.type == Balance.ZoneListType.Common)
				{
					// Rounds the seed down to a multiple of count and then adds an offset below
					// count. Example: count 4, seed 103 gives 100, and offset 2 gives 102, so the
					// zone index is 2. Next(0, count) covers every index up to count-1, since its
					// upper bound is exclusive, as System.Random's is.
					seed -= seed % count;
					seed += (uint)new StateRandom((int)seed, "BuildDungeonMultiplyerSeedSelect").Next (0, (int)count);
				}
				
				// Example: count 4, seed 102 and restartCount 1 give 103, so the index becomes 3
				// rather than 2 and each restart moves on to the next zone.
				seed += (uint)restartCount;
                this.config.SelectedZone.index = (int)(seed % count);
				R.Seed = seed;
			}
		}
        else
        {
			if (!R.game.Dungeon.wasLoaded)
			{
				// In single player a non-zero config seed is used as given, and the zone index is
				// simply seed % count.
				seed = config.Seed;
				var count = (uint)this.config.GetCommonZoneCount ();
				
				if (seed == 0)
				{
					seed = (uint) (UnityRandom.value * int.MaxValue);
					
					if (this.config.SelectedZone.type == Balance.ZoneListType.Common)
					{
						// Same rounding as in the multiplayer branch, but the offset comes from
						// ChooseCommonZoneIndex, so seed % count reproduces that index whenever it
						// is below count.
						seed -= seed % count;

						seed += (uint)this.config.ChooseCommonZoneIndex(new StateRandom((int)seed, "BuildDungeonSignleSeedSelect"));
					}
				}
				
                this.config.SelectedZone.index = (int)(seed % count);
				R.Seed = seed;
			}
		}


        LogModule<LogModuleConfigs.Global>.i("Current seed {0}; base {1}", new object[]
        {
            seed,
            this.config.SelectedZone.index
        });

        // R.Seed is set before Build, and both the StateRandom instances and the seeds of the
        // later marker passes derive from it.
        SetEntityConfig(config, model);
		Build ();
	}

    public void Build()
    {
		// Resets the loading bar, then seeds a StateRandom from als for the shape generation.
		LoadingScreen.UpdateProgress(0);

		var r = new StateRandom (als.GetNextUniformInt (), "ArcticBaseDungeonBuilder.Build");
		
		GenLog.Event("Generation started SEED: {0}", R.Seed);
        Balance.ZoneList zoneList = config.GetZoneList ();
        // Copied into the world config here because EmitMarkersEntity reads it later to decide
        // whether to build snow ground.
        world.GenerationConfig.DisableSnowGround = zoneList.DisableSnowGround;
        // generateCoroutine is assigned before the watchdog starts, so the watchdog's loop sees a
        // running generation.
        generateCoroutine = StartCoroutine(GenerateRoutine(zoneList, r));
        StartCoroutine(ReloadWhenFail());
    }

    /// <summary>
    /// Waits for the whole shape generation, then clears generateCoroutine, which is the signal
    /// that lets ReloadWhenFail exit its loop.
    /// </summary>
    IEnumerator GenerateRoutine(Balance.ZoneList zoneList, Random rand)
    {
       
        yield return shapeGen.Generate(zoneList, rand, als);
        generateCoroutine = null;
        
    }

    /// <summary>
    /// Polls GenLog once per frame while generation runs. On failure it counts the restart, resets
    /// the loading bar and reloads the "world" scene, which starts the whole build again with the
    /// new restartCount.
    /// </summary>
    IEnumerator ReloadWhenFail()
    {
        while (generateCoroutine != null)
        {
            if (GenLog.IsFailed())
            {
                restartCount++;
                GenLog.Event("GENERATION RESTARTED in " + restartCount + " time!");
                LogModule<LogModuleConfigs.Global>.e("GENERATION RESTARTED in " + restartCount + " time!");
                LoadingScreen.Instance.SetProgress(0);
                SceneManager.LoadScene("world");
            }
            yield return null;
        }
        // Reached only after generation has cleared generateCoroutine, so the next failure series
        // starts counting from zero.
        restartCount = 0;
    }

    public override void EmitMarkers()
    {
        // The base markers are emitted before the entity markers of this builder.
        base.EmitMarkers();
        EmitMarkersEntity ();
    }

    void EmitMarkersBase()
    {
        // Blockers and entrances are emitted as plain props, with no grid bookkeeping in floors.
        var objects = world.AllBlockers.Concat(world.AllEntrances);
        foreach (var prop in objects)
        {
            EmitMarkersProps(prop);
        }
    }

    void EmitMarkersEntity()
    {
        // Buildings must come first: their rooms record UnderBuilding cells and their surroundings
        // record AroundBuilding cells before door blockers, lanes and snow claim anything.
        foreach (var building in world.Buildings)
        {
            EmitMarkersBuilding(building);
        }

        var props = world.ZoneEntities.SelectMany(zone => zone.OtherProps);

        foreach (var prop in props)
        {
            EmitMarkersProps(prop);
        }
        // Within each zone, BuildZoneBorders runs before BuildLanes, so the cells claimed for door
        // blockers are no longer free for lane ground.
        foreach (var zone in world.shape.zones)
        {
            BuildZoneBorders(zone);
            
            BuildLanes(zone);

			EmitMarkersPredefinedObjects(zone);
        }
        // Snow ground reads the finished floors dictionary, so it has to follow every pass that
        // records cells.
        if(!world.GenerationConfig.DisableSnowGround)
            BuildSnowGround();

        EmitMarkersBase();
        EmitMarkersCharacters();
    }

    /// <summary>
    /// Gives each free lane cell a ground marker and may place a lantern at one corner of it. A
    /// corner is used only when no non-trigger collider overlaps a box of the configured size
    /// there.
    /// </summary>
    void BuildLanes(ZoneShape zone)
    {
        // Created with R.Seed and the same name on every call, so each zone starts from the same
        // seed and name.
        var random = new StateRandom((int)R.Seed, "BuildLanes");
        // OverlapBoxNonAlloc writes into this array and returns at most its length in hits.
        var buffer = new Collider[100];
        var usedColliders = new List<GameObject>();
        Balance.LanternSettings laneLantern = zone.config.OutdoorConfig.LaneLantern;

        // Halved because OverlapBoxNonAlloc takes half extents.
        var size = laneLantern.colliderSize / 2;
        var height = laneLantern.colliderHeight / 2;
        var distance = laneLantern.DistanceBetween;
        var lanes = zone.Lanes;
        var laneZone = new GameObject("LaneLanterns");
        laneZone.SetParent(zone.Inspection);
        
        foreach (var lane in lanes)
        {
            foreach (var gridPosition in lane)
            {
                // A cell already claimed, for example by a building floor or a door blocker, keeps
                // its type and gets no lane ground marker.
                if (floors.ContainsKey(gridPosition))
                    continue;
               
                floors.Add(gridPosition, FloorType.Lane);

                var p3 = new Vector3(gridPosition.x, 0, gridPosition.y);

                p3 += new Vector3(0.5f, 0, 0.5f);
                p3 *= GridToMeshScale;
                var q2 = Quaternion.identity;
                Vector3 s2 = Vector3.one;
                Matrix4x4 rotation2 = Matrix4x4.TRS(p3, q2, s2);
                EmitMarker(GROUND_AROUND_BUILDING, rotation2, gridPosition.ToIntVector(), GetGridId(gridPosition.x, gridPosition.y), null, GetSnowParent());

                

                // A lantern is tried only when the roll does not exceed Probability.
                if (random.NextFloat() > laneLantern.Probability)
                    continue;

                // Compares squared lengths to avoid a square root. Example: DistanceBetween 5
                // rejects the cell if any existing lantern is closer than 5 cells, that is, at a
                // squared distance below 25.
                if (world.AllLanterns.Any(lantern => (lantern.Position - gridPosition).sqrMagnitude < distance * distance))
                    continue;

				var positon = Vector2.zero;
				var finded = false;
				// Tries the four corners of the cell from a random start. Index 0, 1, 2 and 3 map
				// to offsets (0,0), (1,0), (0,1) and (1,1).
				var start = random.Next() % 4;
				for (int i = 0; i < 4; i++)
				{
					var index = (start + i) % 4;
					positon = gridPosition + new Vector2Int(index % 2, index / 2);

					// The box centre is raised by its half height so that the box rests on the
					// ground at the corner.
					var hits = UnityEngine.Physics.OverlapBoxNonAlloc(B.ABC.ToWorld(positon) + Vector3.up * height, new Vector3(size, height, size), buffer);

					var blocks = 0;
					for (var j = 0; j < hits; j++)
					{
						var buffCollider = buffer[j];
						// Triggers are ignored, so only solid colliders block a lantern.
						if (buffCollider.isTrigger)
							continue;
						++blocks;
					}

					if (blocks > 0)
						continue;

					// A non-trigger box of the full tested size marks the chosen corner. All these
					// boxes are collected and destroyed after every lane of the zone is processed.
					var detector = new GameObject("lanternGO");
					detector.transform.position = B.ABC.ToWorld(positon) + Vector3.up * height;
					var coll = detector.AddComponent<BoxCollider>();
					coll.size = new Vector3(size, height, size) * 2;

					usedColliders.Add(detector);
					finded = true;
					break;
				}

				if (!finded)
                    continue;
				
				var lanternEntity = laneLantern.Lantern.CreateEntity(random);
				if (lanternEntity.Props.RotateFurniture)
				{
					int rotationStep = lanternEntity.Props.RotationStep;
					var step = rotationStep > 0 ? rotationStep : 90;
					var maxAngle = lanternEntity.Props.MaxAngle;
					// Example: MaxAngle 180 and RotationStep 90 give Next(-2, 2), so the angle is
					// -180, -90, 0 or 90, because the upper bound is exclusive.
					lanternEntity.Angle = random.Next((int)Math.Round(-maxAngle / step), (int)Math.Round(maxAngle / step)) * rotationStep;
				}

				// The lantern sits on a grid corner, whereas the ground marker sits at the cell
				// centre.
				lanternEntity.Position = positon;

				zone.entity.Lanterns.Add(lanternEntity);
				EmitMarkersProps(lanternEntity, laneZone);
			}
        }

        usedColliders.ForEach(go => Destroy(go));
    }

    void EmitMarkersBuilding (BuildingEntity building)
    {
        // Created on demand so that BuildWalls and BuildCorners always have a container.
        if (building.Shape.walls == null)
        {
            building.Shape.walls = new GameObject("Walls");
        }
        var parentWalls = building.Shape.walls;
        // Passing inside as false selects the outside wall markers and the building's tag.
        BuildWalls(building.Shape.border, false, building);
        BuildCorners(building.Shape.border, parentWalls);

        // Rooms come before the floor around the building, so their UnderBuilding cells are
        // already in floors and EmitSnow leaves them alone.
        foreach (RoomEntity room in building.Rooms)
	    {
        	EmitMarkersRoom(room, building);
        }

        if (building.StreetRoom != null)
        {
            building.StreetRoom.Props.ForEach(prop =>
            {
                EmitMarkersProps(prop);
            });
        }


        // Extrusion by -1 is applied to a copy of the border, and only cells that no room has
        // recorded become AroundBuilding.
        BuildFloorAroundBuilding(building, -1, GROUND_AROUND_BUILDING);
    }

    void EmitMarkersRoom(RoomEntity room, BuildingEntity building)
    {
        // BuildFloor records the room's cells in floors, and that record has to exist before
        // BuildFloorAroundBuilding runs.
        BuildFloor (room);
        BuildRoof(room);
        BuildWalls(room.Shape.border, true, building, room);

        foreach (var prop in room.Props)
        {
            EmitMarkersProps(prop);
        }
        
        foreach (var prop in room.DecorProps)
        {
            EmitMarkersProps(prop);
        }
    }

    void EmitMarkersProps(PropsEntity props, GameObject parent = null)
    {
        // Position is in grid units and the angle is a rotation about the up axis. The grid id
        // truncates the position to whole cells.
        Vector2 pos2D = props.Position;
        Quaternion q = Quaternion.AngleAxis(props.Angle, Vector3.up);
		Vector3 pos = new Vector3(pos2D.x, 0, pos2D.y);

		pos *= GridToMeshScale;
		
		Matrix4x4 rotation = Matrix4x4.TRS(pos, q, Vector3.one);
        var gridId = GetGridId((int) pos2D.x, (int) pos2D.y);
        // NO_MARKER carries the props entity as the marker's data object, and parent is null
        // unless a caller gives a container.
        EmitMarker(NO_MARKER, rotation, pos2D.ToIntVector(), gridId, props, parent);
    }

    void EmitMarkersCharacters()
    {
        foreach (CharacterEntity entity in world.squad.Heroes)
        {
            // Uses the character's own transform matrix, with no grid position or id.
            EmitMarker(CHARACTER_POSITION, entity.Transform, default(IntVector), default(int), entity);
        }
    }

	void EmitMarkersPredefinedObjects (ZoneShape zone)
	{
		// Zones without a PredefinedObjects asset emit nothing here.
		var predefinedAsset = zone.config.PredefinedObjects;
		if (predefinedAsset != null)
		{
			foreach (var scene in predefinedAsset.AdditionalScenes)
			{
				// The marker name is the prefix joined with the item's string form. The dungeon
				// GameObject goes in the slot that other calls use for the marker's data object.
				EmitMarker(PREDEFINED_SCENE + scene, Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one), new IntVector(), default(int), R.game.Dungeon.gameObject);
			}
			
			foreach (var go in predefinedAsset.AdditionalObjects)
			{
				EmitMarker(PREDEFINED_OBJECT + go, Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one), new IntVector(), default(int), R.game.Dungeon.gameObject);
			}
		}
	}

	/// <summary>
	/// Emits a SNOW_CORNER at each polygon vertex whose turn has a negative cross product. With no
	/// points the loop does not run.
	/// </summary>
	void BuildCorners (GridShape shape, GameObject parent)
    {
        var count = shape.points.Count;
        var points = shape.points;

        for (int i = 0; i < count; i++)
        {
            // Neighbours wrap around: for i = 0 the previous point is the last one, and for the
            // last point the next one is index 0.
            var a = points[(i - 1 + count) % count];
            var b = points[i];
            var c = points[(i + 1) % count];

            // The z of (c-b)×(a-b) is (c-b).x·(a-b).y − (c-b).y·(a-b).x. Example: a=(1,0),
            // b=(0,0), c=(0,1) gives 0·0 − 1·1 = −1, so a marker is emitted, while swapping a and
            // c gives +1 and none.
            if (Vector3.Cross(c - b, a - b).z < 0)
            {
                var p = new Vector3(b.x, 0, b.y) * GridToMeshScale;
                
                var dir = c - b;
                // Atan2(x, y) measures from +y toward +x, so dir (1,0) gives 90 degrees about the
                // up axis.
                var angle = Vector3.up * (Mathf.Atan2(dir.x, dir.y) * Mathf.Rad2Deg);
                
                var q = Quaternion.Euler(angle);
                Vector3 s = Vector3.one;
                Matrix4x4 rotation = Matrix4x4.TRS(p, q, s);
                var gridPosition = new IntVector(b.x, 0, b.y);
                var gridId = GetGridId(gridPosition.x, gridPosition.z);
                EmitMarker(SNOW_CORNER, rotation, gridPosition, gridId, null, parent);
            }
        }
    }

	/// <summary>
	/// Emits one marker per unit segment of every border line. It chooses door, window or plain
	/// wall, picks the outside or inside variant, and applies the building's or the room's tag.
	/// </summary>
	void BuildWalls (GridShape shape, bool inside, BuildingEntity building, RoomEntity room = null)
    {
        GameObject parent = null;

        // Room walls go under the room's container and building walls under the building's, each
        // created on demand.
        if (room != null)
        {
            if (room.Shape.walls == null)
            {
                room.Shape.walls = new GameObject("Walls");
            }

            parent = room.Shape.walls;
        }
        else
        {
            if (building.Shape.walls == null)
            {
                building.Shape.walls = new GameObject("Walls");
            }

            parent = building.Shape.walls;
        }

        foreach (var wall in shape.GetGridLines())
        {
            // One WallTransform per grid line, so every segment marker of that line receives the
            // same instance.
            WallTransform t = new WallTransform();
		    t.Building = building;
		    int length = wall.Length;
            // w is the unit step along the line: lines that are not IsGridLineX run along x.
            var w = !wall.IsGridLineX ? new Vector2Int(1, 0) : new Vector2Int(0, 1);

        	for (int i = 0; i < length; i++)
        	{
				Vector2Int gridPosition = wall.Min + w * i;
				Vector3 p3 = new Vector3(gridPosition.x, 0, gridPosition.y);

				// Moves the marker to the middle of the unit segment.
				p3 += new Vector3(w.x * 0.5f, 0, w.y * 0.5f);
				p3 *= GridToMeshScale;

				// Doors and windows are matched by both cell and anchor, so a door on one side of
				// a cell does not turn the opposite wall into a door.
				var isDoor = building.Shape.zone.doors.HasDoorWithSameAnchor(gridPosition, wall.anchor);
		        var window = building.Shape.zone.Windows.Any(r => r.position == gridPosition && GridShape.IsSameAnchor(r.anchor, wall.anchor));
                var outside = !inside;

                var angle = default(float);
		        if (outside)
		        {
			        // Outside walls use the reversed anchor, so they face the opposite way from
			        // the inside walls on the same line.
			        angle = GridShape.GridAnchorToAngle(GridShape.ReversedAnchor(wall.anchor));
		        }
		        else
		        {
			        angle = GridShape.GridAnchorToAngle (wall.anchor);
		        }
                var s2 = Vector3.one;
                var q2 = Quaternion.AngleAxis(angle + 90, Vector3.up);
				string markerName;
				if (outside)
				{
					if (isDoor)
					{
						markerName = OUTSIDE_DOOR;
					}
					else if (window)
					{
                        markerName = OUTSIDE_WINDOW;
					}
                    else
					    markerName = OUTSIDE_WALL;

                    markerName = GetMarkerForTag(building.Shape.tag, markerName);
				}
				else
				{
					if (isDoor)
					{
						markerName = INSIDE_DOOR;
                    }
                    else if (window)
                    {
                        markerName = INSIDE_WINDOW;
                    }
                    else
					    markerName = INSIDE_WALL;

                    // Inside walls without a room keep the untagged name.
                    if (room != null)
					{
                        markerName = GetMarkerForTag(room.Shape.tag, markerName);
					}
				}

				Matrix4x4 m4 = Matrix4x4.TRS(p3, q2, s2);
				var gridId = GetGridId (gridPosition.x, gridPosition.y);
				
				t.Anchor = wall.anchor;
				if (room != null)
				{
					t.Room = room;
				}
		        EmitMarker (markerName, m4, gridPosition.ToIntVector(), gridId, t, parent);

				if (outside)
                {
                    // Outside segments on the configured anchor also get a ROOF_SNOW marker, with
                    // the same matrix and data object.
                    if(wall.anchor == B.worldGeneration.Wall.roofShowAnchor)
                    {
                        EmitMarker(ROOF_SNOW, m4, gridPosition.ToIntVector(), gridId, t, parent);
                    }
				}
			}
        }
	}

    /// <summary>
    /// Returns the first room whose border shares a segment with the wall that contains
    /// gridPosition. If none does, it logs an error and returns null.
    /// </summary>
    private RoomEntity GetCurrentRoom (BuildingEntity building, GridLine wall, Vector2Int gridPosition)
    {
        foreach (var room in building.Rooms)
        {
            foreach (var roomLine in room.Shape.border.GetGridLines())
            {
                GridLine shared = GridLine.GetGridSharedSegment(roomLine, wall);
                if (!shared.IsZero && shared.ContainsPoint(gridPosition))
                {
                    return room;
                }
            }
        }

        LogModule<LogModuleConfigs.Global>.e("Can't find current room for {0}", building.Shape.texture.name);
        return null;
    }

    /// <summary>
    /// Builds floor of a cell
    /// </summary>
    void BuildFloor (RoomEntity cell)
    {
        // Emits a tagged GROUND marker at the centre of every cell in the room's rectangles and
        // records each cell as UnderBuilding.
        if (cell.Shape.floor == null)
        {
            cell.Shape.floor = new GameObject("Floor");
        }
        var rects = cell.Shape.border.GetRectangles();

        foreach (var rect in rects)
        {
            IntVector p = rect.position.ToIntVector();
            var gridPosition = default(IntVector);
            for (int i = 0; i < rect.width; i++)
            {
                for (int k = 0; k < rect.height; k++)
                {
                    int x = p.x + i;
                    int y = p.y;
                    int z = p.z + k;
                    gridPosition.Set(x, y, z);
                    
                    // Add throws if the cell is already recorded, so rooms must not share cells,
                    // and this must run before any other pass claims them.
                    floors.Add(new Vector2Int(x, z), FloorType.UnderBuilding);

                    Vector3 p3 = new Vector3(x, y, z);

                    p3 += new Vector3(0.5f, 0, 0.5f);
                    p3 *= GridToMeshScale;
                    var q = Quaternion.identity;
                    Vector3 s = Vector3.one;
                    Matrix4x4 rotation = Matrix4x4.TRS(p3, q, s);
	                var marker = GetMarkerForTag(cell.Shape.tag, GROUND);
                    var gridId = GetGridId(x, z);
                    EmitMarker(marker, rotation, gridPosition, gridId, cell, cell.Shape.floor);
                }
            }
        }
    }

    void EmitSnow (Vector2Int pos, string marker, bool blocker)
    {
        // Only the first claim of a cell emits. Later calls for the same cell do nothing.
        if (!floors.ContainsKey(pos))
        {
            // Only the GROUND_AROUND_BUILDING marker yields the around types, split by the blocker
            // flag. Any other marker records Snow.
            FloorType type = FloorType.AroundBuilding;
            if (marker == GROUND_AROUND_BUILDING)
            {
                type = blocker ? FloorType.AroundBlocker : FloorType.AroundBuilding;
            }
            else
            {
                type = FloorType.Snow;
            }

            floors.Add(pos, type);
            Vector3 p3 = new Vector3(pos.x, 0, pos.y);

            p3 += new Vector3(0.5f, 0, 0.5f);
            p3 *= GridToMeshScale;
            var q = Quaternion.identity;
            Vector3 s = Vector3.one;
            Matrix4x4 rotation = Matrix4x4.TRS(p3, q, s);
            var gridPosition = new IntVector(pos.x, 0, pos.y);
            var gridId = GetGridId(gridPosition.x, gridPosition.z);
            EmitMarker(marker, rotation, gridPosition, gridId, null, GetSnowParent());
        }
    }

    void BuildFloorAroundBuilding(BuildingEntity building, int extrude, string marker)
    {
        if (building.Shape.walls == null)
        {
            building.Shape.walls = new GameObject("Walls");
        }

        // Works on a copy so that extruding does not change the building's own border.
        GridShape copy = new GridShape(building.Shape.border);
        copy.Extrude(extrude);

        var rects = copy.GetRectangles();

        foreach (var rect in rects)
        {
            IntVector p = rect.position.ToIntVector();
            for (int i = 0; i < rect.width; i++)
            {
                for (int k = 0; k < rect.height; k++)
                {
                    int x = p.x + i;
                    int z = p.z + k;
                    var pos = new Vector2Int(x, z);
                    EmitSnow(pos, marker, false);
                }
            }
        }
    }

	string GetMarkerForTag (Tag tag, string marker)
	{
		// Null and "Common" tags keep the base name. Example: marker "Ground" with tag "Ice"
		// becomes "GroundIce".
		if (tag == null || (string) tag == "Common")
			return marker;

		// Without game settings the suffix is added unchecked. With settings, it is added only
		// when GetTags lists the tag.
		if (B.gameSettings == null)
			return marker + (string)tag;
		
		var allowedTags = B.gameSettings.tagSettings.GetTags(tag);
		if (!allowedTags.Contains((string)tag))
			return marker;
		
		return marker + (string)tag;
	}

	/// <summary>
	/// Builds roof of a cell
	/// </summary>
	void BuildRoof(RoomEntity cell)
	{
		// Like BuildFloor, but the marker is raised half a cell and the cells are not recorded in
		// floors.
		if (cell.Shape.roof == null)
		{
			cell.Shape.roof = new GameObject(ROOF);
		}
		var rects = cell.Shape.border.GetRectangles();
		
		foreach (var rect in rects)
		{
			IntVector p = rect.position.ToIntVector();
			var gridPosition = default(IntVector);
			for (int i = 0; i < rect.width; i++)
			{
				for (int k = 0; k < rect.height; k++)
				{
					int x = p.x + i;
					int y = p.y;
					int z = p.z + k;
					gridPosition.Set(x, y, z);
					
					Vector3 p3 = new Vector3(x, y, z);
					
					p3 += new Vector3(0.5f, 0.5f, 0.5f);
					p3 *= GridToMeshScale;
					var q = Quaternion.identity;
					Vector3 s = Vector3.one;
					Matrix4x4 rotation = Matrix4x4.TRS(p3, q, s);
					var gridId = GetGridId(x, z);
					EmitMarker(ROOF, rotation, gridPosition, gridId, cell, cell.Shape.roof);
				}
			}
		}
	}

    /// <summary>
    /// Claims the cells around each door blocker, marks door openings, then emits fence segments
    /// along the zone border and may add lanterns to them.
    /// </summary>
    void BuildZoneBorders(ZoneShape zone)
    {
        var lines = zone.shape.border.GetGridLines();
        // The doors come from the whole world shape rather than from this zone. Repeating them for
        // later zones changes nothing, because floors is checked and zonesBorders is a set.
        var doors = world.shape.shape.InsideDoorShapes;
        StateRandom random = new StateRandom((int)R.Seed, "BuildZoneBorders");
        var colliders = default(List<BoxCollider>);
        var zoneMarker = new GameObject(ZONE_BORDER);
        zoneMarker.SetParent(R.game.Dungeon.gameObject);
        var colliderBorders = new GameObject("Colliders");
        zoneBorderColliders.Add(colliderBorders);
        colliderBorders.SetParent(zoneMarker);

        Balance.GameResource lanternResource = zone.config.OutdoorConfig.BorderLantern.Lantern;
        float probability = zone.config.OutdoorConfig.BorderLantern.Probability;
        float distance = zone.config.OutdoorConfig.BorderLantern.DistanceBetween;

        // Builds colliders along the zone's border lines and places them under the "Colliders"
        // container.
        InterriorGenerator.CreateLineColliders(zone.shape.border.GetLines(), 0.29f, colliderBorders, ref colliders);
        var fence = new GameObject("Fence");
        fence.SetParent(zoneMarker);

        var lanterns = new GameObject("FenceLanterns");
        lanterns.SetParent(zone.Inspection);

        foreach (DoorShape door in doors)
        {
            var offset = GridShape.GridAnchorToDirection(door.anchor);
            // Angle 0 or 180 means the blocker runs along y. This flag must equal the border
            // line's IsGridLineX for the opening to suppress a fence segment.
            bool verticalLine = (int) door.angle % 180 == 0;
            for (int lenght = -1; lenght <= door.blockerWidth; lenght++)
            {
                // Centres the blocker on the door. Example: blockerWidth 3 gives l from -2 to 2,
                // and the inner values -1, 0 and 1 are recorded as openings.
                var l = lenght - door.blockerWidth / 2;
                var position = new Vector2Int(door.gridPosition.x + (verticalLine ? 0 : l), door.gridPosition.y + (verticalLine ? l : 0));
                if (lenght != -1 && lenght != door.blockerWidth)
				{
				    var borderEntry = new KeyValuePair<Vector2Int, bool>(position, verticalLine);
				    zonesBorders.Add(borderEntry);
                }

                // For anchors that point toward positive x or y, the blocker is shifted back one
                // cell so that it lies on the same side as for negative anchors.
                if (offset.x > 0)
                    position.x -= 1;

                if (offset.y > 0)
                    position.y -= 1;

                // Walks blockerHeight cells away from the door, plus one ring cell at each end.
                // Example: width 3 and height 2 cover 5×4 = 20 cells, of which 6 become
                // UnderBlocker and 14 become AroundBlocker ground.
                for (int height = -1; height <= door.blockerHeight; height++)
                {
                    var pos = position - new Vector2Int(offset.x * height, offset.y * height);
                    if (lenght == -1 || lenght == door.blockerWidth || height == -1 || height == door.blockerHeight)
                    {
                        EmitSnow(pos, GROUND_AROUND_BUILDING, true);
                    }
                    else if(!floors.ContainsKey(pos))
                    {
                        floors.Add(pos, FloorType.UnderBlocker);
                    }
                }
            }
        }

        foreach (var borderLine in lines)
        {
            int length = borderLine.Length;
            var w = !borderLine.IsGridLineX ? new Vector2Int(1, 0) : new Vector2Int(0, 1);

            for (int i = 0; i < length; i++)
            {
                Vector2Int gridPosition = borderLine.Min + w * i;

                Vector3 p3 = new Vector3(gridPosition.x, 0, gridPosition.y);

                p3 += new Vector3(w.x * 0.5f, 0, w.y * 0.5f);
                p3 *= GridToMeshScale;

                var q2 = Quaternion.AngleAxis(!borderLine.IsGridLineX ? 180 : 90, Vector3.up);
                Matrix4x4 rotation = Matrix4x4.TRS(p3, q2, Vector3.one);

                var pos = new Vector2Int(gridPosition.x, gridPosition.y);
                var borderEntry = new KeyValuePair<Vector2Int, bool>(pos, borderLine.IsGridLineX);
                // Skips door openings and segments already fenced by an earlier zone. Lanterns are
                // only considered on segments that are newly fenced.
                if (!zonesBorders.Contains(borderEntry))
                {
                    EmitMarker(ZONE_BORDER, rotation, gridPosition.ToIntVector(), GetGridId(pos.x, pos.y), null, fence);
                    zonesBorders.Add(borderEntry);

                    // Same probability and spacing tests as on lanes, but with no physics check,
                    // and the lantern is placed on the segment's start point.
                    if (random.NextFloat() > probability)
                        continue;
                    if (world.AllLanterns.Any(lantern => (lantern.Position - gridPosition).sqrMagnitude < distance * distance))
                        continue;
                    var lanternEntity = lanternResource.CreateEntity(random);
                    lanternEntity.Position = gridPosition;
                    zone.entity.Lanterns.Add(lanternEntity);
                    EmitMarkersProps(lanternEntity, lanterns);

                }
            }
        }
    }

    GameObject snowParent;

    /// <summary>
    /// Created lazily under the dungeon object and put on the "Snow" layer. Lanes, EmitSnow and
    /// BuildSnowGround share this one container.
    /// </summary>
    GameObject GetSnowParent()
    {
        if(snowParent == null)
        {
            snowParent = new GameObject("SnowGround");
            snowParent.SetParent(R.game.Dungeon.gameObject);
            snowParent.layer = LayerMask.NameToLayer("Snow");
        }

        return snowParent;
    }

    void BuildSnowGround ()
    {
        // The base rectangle is widened by this many cells on every side.
        int snowBeyoundCell = 7; //add border size to get all forest
        Rect rect = world.shape.BaseRect;
        Vector2 baseCenter = rect.center;
        Vector2 baseSize = rect.size;
        int baseMinX = (int)rect.xMin;
        int baseMinY = (int)rect.yMin;
        int baseMaxX = (int)rect.xMax;
        int baseMaxY = (int)rect.yMax;

        // The navigation object is centred on the base, slightly below the ground, and scaled to
        // the base size in grid units.
        SceneObj<GamePanel>.SceneInstance.navigationObject.transform.position = new Vector3(baseCenter.x, -0.01f, baseCenter.y) * GridToMeshScale;
        SceneObj<GamePanel>.SceneInstance.navigationObject.transform.localScale = new Vector3(baseSize.x, 0, baseSize.y) ;
        baseMinX -= snowBeyoundCell;
        baseMinY -= snowBeyoundCell;
        baseMaxX += snowBeyoundCell;
        baseMaxY += snowBeyoundCell;

        var parent = GetSnowParent();

        foreach (var zone in world.shape.zones)
        {
            // Every zone gets a container, so the zone lookup below always has a parent to return.
            if (zone.hiddenZoneInspection == null)
            {
                zone.hiddenZoneInspection = new GameObject();
            }
        }

        var shapes = new Dictionary<ZoneShape, KeyValuePair<Rect, List<Rect>>>();
        foreach (var zone in world.shape.zones)
        {
			// For each zone, stores its bounds as a quick reject test and its rectangles for the
			// exact test.
			shapes[zone] = new KeyValuePair<Rect, List<Rect>>(zone.shape.border.GetBounds(0), zone.shape.border.GetRectangles());
        }

        // Returns the first zone whose rectangles contain the point, or null. Rect.Contains
        // excludes the max edges, which is why callers pass cell centres.
        Func<Vector2, ZoneShape> zoneFind = (point) =>
        {
            foreach (var shape in shapes)
            {
                Rect bounds = shape.Value.Key;

                if(! bounds.Contains(point))
                    continue;
                
                var rects = shape.Value.Value;
                for (var i = 0; i < rects.Count; i++)
                {
                    if (rects[i].Contains(point))
                    {
                        return shape.Key;
                    }
                }
            }

            return null;
        };

        var buildingBorders = new List<Rect>();
        foreach (var zone in world.shape.zones)
        {
            // These are bounds obtained with argument 7, where the zone lookup uses 0. Cells
            // outside all of them get no snow.
            buildingBorders.Add(zone.shape.border.GetBounds(7));
        }


        DungeonArchitect.IntVector gridPosition = new DungeonArchitect.IntVector();
        for (var dx = baseMinX; dx < baseMaxX; dx++)
        {
            for (var dz = baseMinY; dz < baseMaxY; dz++)
            {
                if (!buildingBorders.Any(r => r.Contains(new Vector2(dx, dz))))
                    continue;
                
                gridPosition.Set(dx, 0, dz);

                var key = new Vector2Int(dx, dz);
                GameObject pp;
                if (floors.ContainsKey(key))
                {
                    // Blocker and snow cells get no snow. Building, lane and around-building cells
                    // get snow parented to their zone.
                    if (floors[key] != FloorType.UnderBuilding && floors[key] != FloorType.Lane && floors[key] != FloorType.AroundBuilding)
                        continue;

                    var zone2 = zoneFind.Invoke(new Vector2(dx + 0.5f, dz + 0.5f));
                    if (zone2 == null)
                    {
                        LogModule<LogModuleConfigs.Global>.i("Can't find zone for floor {0},{1}", dx, dz);
                        pp = parent;
                    }
                    else
                    {
                        pp = zone2.hiddenZoneInspection;
                    }
                }
                else
                {
                    // Cells not claimed by any pass go under the shared snow container.
                    pp = parent;
                }

                Vector3 p3 = new Vector3(dx, 0, dz);

                p3 += new Vector3(0.5f, 0, 0.5f);
                p3 *= GridToMeshScale;
                var q = Quaternion.identity;
                Vector3 s = Vector3.one;
                Matrix4x4 rotation = Matrix4x4.TRS(p3, q, s);

                // Snow markers are not recorded in floors.
                EmitMarker(SNOW_GROUND, rotation, gridPosition, GetGridId(dx, dz), null, pp);
            }
        }
    }
}
