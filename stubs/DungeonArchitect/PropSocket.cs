// Stand-in for Dungeon Architect's marker record: one emitted marker (socket) of a build.
using UnityEngine;

namespace DungeonArchitect
{
    public class PropSocket
    {
        public int Id;
        public string SocketType;
        public Matrix4x4 Transform;
        public IntVector gridPosition;
        public int cellId;
        public object metadata;
        public GameObject parent;
    }
}
