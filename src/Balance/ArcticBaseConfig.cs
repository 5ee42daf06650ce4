using System;
using System.Collections.Generic;
using DungeonArchitect;
using UnityEngine;
using Random = System.Random;

namespace Balance
{
    /// <summary>
    /// Generation settings of the arctic base: the grid, the zone lists, temperature and the
    /// tutorial. SelectedZone tells which zone list the current game plays.
    /// </summary>
    public class ArcticBaseConfig : BalanceObject<ArcticBaseConfig>, IDungeonConfig
    {
        /// <summary>
        /// 0 picks a random seed for each new game.
        /// </summary>
        [SerializeField]
        private uint seed;

        public float GridCellSize = 1f;

        public int GridCount = 100;

        [SerializeField]
        private List<ZoneList> commonZones = new List<ZoneList>();

        [SerializeField]
        private List<ZoneList> finalZones = new List<ZoneList>();

        public CharactersPreset characters;

        public TutorialConfig Tutorial;

        public TemperatureConfig Temperature;

        public IndoorSettings IndoorConfig;

        public RandomController.Settings RandomSettings;

        [NonSerialized]
        private ZoneIndex selectedZone = new ZoneIndex();

        public uint Seed
        {
            get { return this.seed; }
        }

        public ZoneIndex SelectedZone
        {
            get { return this.selectedZone; }
            set { this.selectedZone = value; }
        }

        public int GetCommonZoneCount()
        {
            return this.commonZones.Count;
        }

        public int ChooseCommonZoneIndex(Random rand)
        {
            return rand.Next(this.commonZones.Count);
        }

        /// <summary>
        /// The zone list SelectedZone names.
        /// </summary>
        public ZoneList GetZoneList()
        {
            switch (this.SelectedZone.type)
            {
                case ZoneListType.Final:
                    return this.finalZones[this.SelectedZone.index];
                case ZoneListType.Tutorial:
                    return this.Tutorial.Zones;
                default:
                    return this.commonZones[this.SelectedZone.index];
            }
        }

        public Vector3 ToWorld(Vector2 gridPosition, float height = 0f)
        {
            return new Vector3(gridPosition.x * this.GridCellSize, height, gridPosition.y * this.GridCellSize);
        }

        public Vector2 ToGrid(Vector3 worldPosition)
        {
            return new Vector2(worldPosition.x, worldPosition.z) / this.GridCellSize;
        }

        /// <summary>
        /// The grid cell holding the point.
        /// </summary>
        public Vector2Int ToGridInt(Vector3 worldPosition)
        {
            var grid = this.ToGrid(worldPosition);
            return new Vector2Int(Mathf.FloorToInt(grid.x), Mathf.FloorToInt(grid.y));
        }

        /// <summary>
        /// A zone of the base: the list it is in and its index there. Saved with the game.
        /// </summary>
        [Serializable]
        public class ZoneIndex
        {
            public ZoneListType type;

            public int index;
        }

        [Serializable]
        public class TutorialConfig
        {
            public ZoneList Zones;

            /// <summary>
            /// The squad of the tutorial.
            /// </summary>
            public List<CharacterDescription> Heroes = new List<CharacterDescription>();
        }

        [Serializable]
        public class TemperatureConfig
        {
            public float EnvironmentTemperature = -30f;

            public float InsideCoolingRateMutiplier = 1f;

            public float OutsideCoolingRateMutiplier = 1f;

            /// <summary>
            /// Share of the temperature difference that passes between neighbouring buildings.
            /// </summary>
            public float PassHeatNeighborCoeff;

            /// <summary>
            /// Share of the temperature difference that passes between rooms of one building.
            /// </summary>
            public float PassHeatInBuildingCoeff;
        }

        [Serializable]
        public class IndoorSettings
        {
            /// <summary>
            /// How many random points are tried when looking for a free place indoors.
            /// </summary>
            public int AttempsCount = 20;
        }
    }
}
