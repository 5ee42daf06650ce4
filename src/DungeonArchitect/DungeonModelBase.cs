/*
 * Abstract Unity component for dungeon models, whose subclasses may override resetting and
 * tool-data creation.
 */
using UnityEngine;

namespace DungeonArchitect
{
    public abstract class DungeonModelBase : MonoBehaviour, IDungeonModel
    {
        /// <summary>
        /// The default does nothing, so overriding it is optional.
        /// </summary>
        public virtual void ResetModel()
        {
        }
        public DungeonToolData ToolData { get; set; }

        public virtual DungeonToolData CreateToolDataInstance()
        {
            return ScriptableObject.CreateInstance<DungeonToolData>();
        }
    }
}
