// Stand-in for Dungeon Architect's integer grid vectors: IntVector (x, y, z), GridPos and the 2D-to-grid conversions.
using UnityEngine;

namespace DungeonArchitect
{
    public struct IntVector
    {
        public int x;
        public int y;
        public int z;

        public IntVector(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public void Set(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }

    public struct GridPos
    {
        public int x;
        public int z;

        public GridPos(int x, int z)
        {
            this.x = x;
            this.z = z;
        }
    }

    // A 2D grid point (x, y) lies on the ground plane: it becomes (x, 0, y), fractions truncated.
    public static class IntVectorExtensions
    {
        public static IntVector ToIntVector(this Vector2Int v)
        {
            return new IntVector(v.x, 0, v.y);
        }

        public static IntVector ToIntVector(this Vector2 v)
        {
            return new IntVector((int)v.x, 0, (int)v.y);
        }
    }
}
