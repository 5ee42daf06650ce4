// Stand-in for Dungeon Architect's per-object spawn data: the marker metadata (model) the object was spawned for.
using UnityEngine;

namespace DungeonArchitect
{
    public class DungeonSceneProviderData : MonoBehaviour
    {
        public object model;
    }
}
