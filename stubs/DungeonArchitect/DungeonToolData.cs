// Stand-in for Dungeon Architect's editor tool data asset: a blank asset a model owns.
using UnityEngine;

namespace DungeonArchitect
{
    public class DungeonToolData : ScriptableObject
    {
    }
}
