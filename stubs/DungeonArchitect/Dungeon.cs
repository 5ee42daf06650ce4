// Stand-in for Dungeon Architect's Dungeon component: holds the active configuration and model.
using UnityEngine;

namespace DungeonArchitect
{
    public class Dungeon : MonoBehaviour
    {
        public IDungeonConfig Config { get; set; }
        public IDungeonModel ActiveModel { get; set; }
    }
}
