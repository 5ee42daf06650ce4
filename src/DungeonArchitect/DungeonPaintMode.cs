/*
 * Abstract paint-mode component that finds the Dungeon on its parent GameObject, caches it, and
 * reads the config and active model through it.
 */
using UnityEngine;

namespace DungeonArchitect
{
    public abstract class DungeonPaintMode : MonoBehaviour
    {
        protected Dungeon dungeon;
        protected IDungeonModel dungeonModel;
        protected IDungeonConfig dungeonConfig;

        public IDungeonConfig GetDungeonConfig()
        {
            var dungeon = GetDungeon();
            return dungeon.Config;
        }

        public IDungeonModel GetDungeonModel()
        {
            var dungeon = GetDungeon();
            return dungeon.ActiveModel;
        }

        public Dungeon GetDungeon()
        {
            // The lookup runs until a non-null Dungeon is cached, so a missing one is retried on
            // each call.
            if (dungeon == null)
            {
                dungeon = this.GetSiblingComponent<Dungeon>();
            }
            return dungeon;
        }

        public T GetSiblingComponent<T>()
        {
            // This reads the parent GameObject, not siblings, and returns default(T) when there is
            // no parent.
            var parent = this.gameObject.transform.parent;
            if (parent != null && parent.gameObject != null)
            {
                var parentObject = parent.gameObject;
                return parentObject.GetComponent<T>();
            }
            return default(T);
        }
    }

}
