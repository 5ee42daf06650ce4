using System;
using System.Collections.Generic;

namespace Balance
{
    /// <summary>
    /// Generation settings of one zone of the base.
    /// </summary>
    public class ArcticZoneConfig : BalanceObject<ArcticZoneConfig>
    {
        /// <summary>
        /// Size of the zone in cells.
        /// </summary>
        public int Width = 40;

        public int Height = 30;

        public int BuildingCount = 3;

        /// <summary>
        /// Sides of a building, in cells, and the least free cells between two buildings and
        /// between a building and the zone border.
        /// </summary>
        public int MinBuildingSide = 6;

        public int MaxBuildingSide = 12;

        public int BuildingGap = 2;

        /// <summary>
        /// A building is split into rooms until no room side is over MaxRoomSide; no cut leaves a
        /// side under MinRoomSide.
        /// </summary>
        public int MinRoomSide = 3;

        public int MaxRoomSide = 6;

        /// <summary>
        /// Chance of a door on a long wall between rooms that are already joined.
        /// </summary>
        public float ExtraDoorChance = 0.3f;

        public int OutsideDoorCount = 1;

        /// <summary>
        /// Chance of a window on each cell of an outer wall away from the corners and the doors.
        /// </summary>
        public float WindowChance = 0.1f;

        /// <summary>
        /// Size, in cells, of the blocker before the door to the next zone: across the door and
        /// into the zone.
        /// </summary>
        public int BlockerWidth = 3;

        public int BlockerHeight = 2;

        public DoorProps InsideDoor;

        public DoorProps OutsideDoor;

        public WindowProps Window;

        /// <summary>
        /// Stands before the door to the next zone; Entrance stands behind the door from the
        /// previous one.
        /// </summary>
        public CommonProps Blocker;

        public CommonProps Entrance;

        public AnomalyScaleSettings AnomalyScale = new AnomalyScaleSettings();

        /// <summary>
        /// Each room gets one of these tags at random; with none, rooms are untagged.
        /// </summary>
        public RoomTag[] RoomTags = new RoomTag[0];

        /// <summary>
        /// Every props of the zone gets the tasks each table whose condition it meets draws for it.
        /// </summary>
        public List<TaskProbabilityTable> TaskTables = new List<TaskProbabilityTable>();

        /// <summary>
        /// The quests the zone can be played for; generation chooses one for each game.
        /// </summary>
        public List<ItemBudgetTable> TargetBudgets = new List<ItemBudgetTable>();

        public List<FurnitureItem> Furniture = new List<FurnitureItem>();

        public OutdoorSettings OutdoorConfig;

        /// <summary>
        /// Fuel the zone's fuel props start with; null leaves them as they are.
        /// </summary>
        public FuelSettings FuelConfig;

        public ZonePredefinedObjects PredefinedObjects;

        [Serializable]
        public class OutdoorSettings
        {
            public LanternSettings LaneLantern;

            public LanternSettings BorderLantern;
        }

        [Serializable]
        public class FuelSettings
        {
            public List<FuelItem> items = new List<FuelItem>();
        }

        /// <summary>
        /// minCount to maxCount props of this kind stand in each room with roomTag; a null tag
        /// means every room. A kind placed once a zone stands only in the first such room.
        /// </summary>
        [Serializable]
        public class FurnitureItem
        {
            public CommonProps props;

            public RoomTag roomTag;

            public int minCount;

            public int maxCount = 1;

            public bool oncePerZone;
        }

        /// <summary>
        /// Every fuel prop of this kind starts with this much fuel.
        /// </summary>
        [Serializable]
        public class FuelItem
        {
            public CommonProps prop;

            public float fuel;
        }
    }
}
