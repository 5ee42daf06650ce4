// Stand-in for Dungeon Architect's DungeonBuilder: seeds the build's random stream and records the emitted markers.
using System.Collections.Generic;
using UnityEngine;

namespace DungeonArchitect
{
    public class DungeonBuilder : MonoBehaviour
    {
        protected PMRandom als;
        protected Coroutine generateCoroutine;
        readonly List<PropSocket> propSockets = new List<PropSocket>();
        int nextSocketId;

        public List<PropSocket> PropSockets
        {
            get { return propSockets; }
        }

        public virtual void BuildDungeon(IDungeonConfig config, IDungeonModel model)
        {
            als = new PMRandom(config.Seed);
            ClearSockets();
        }

        public virtual void EmitMarkers()
        {
            ClearSockets();
        }

        protected void EmitMarker(string SocketType, Matrix4x4 transform, IntVector gridPosition, int cellId, object metadata, GameObject parent = null)
        {
            propSockets.Add(new PropSocket
            {
                Id = ++nextSocketId,
                SocketType = SocketType,
                Transform = transform,
                gridPosition = gridPosition,
                cellId = cellId,
                metadata = metadata,
                parent = parent
            });
        }

        void ClearSockets()
        {
            propSockets.Clear();
            nextSocketId = 0;
        }
    }
}
