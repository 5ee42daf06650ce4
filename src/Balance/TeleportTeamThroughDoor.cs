using System.Linq;
using UnityEngine;

namespace Balance
{
    /// <summary>
    /// Moves the squad's heroes through a door to two cells past it, side by side across the
    /// doorway. A props door leads the way its anchor points, any other holder along its right.
    /// </summary>
    public class TeleportTeamThroughDoor : ITaskAction
    {
        const float CellsPastDoor = 2f;

        public void Action(ITaskHolder taskHolder)
        {
            var props = taskHolder as PropsEntity;
            Vector2 direction;
            if (props != null)
            {
                direction = GridShape.GridAnchorToDirection(props.Anchor);
            }
            else
            {
                var right = taskHolder.InstanceGameObject.transform.right;
                direction = new Vector2(right.x, right.z).normalized;
            }

            var forward = new Vector3(direction.x, 0f, direction.y);
            var across = new Vector3(-direction.y, 0f, direction.x);
            var center = taskHolder.InstancePos + forward * (CellsPastDoor * B.ABC.GridCellSize);
            var heroes = R.game.world.squad.Heroes.Where(hero => hero.Instance != null).ToList();
            for (int i = 0; i < heroes.Count; i++)
            {
                var character = heroes[i].Instance;
                var offset = (i - (heroes.Count - 1) * 0.5f) * character.AgentRadius * 2f;
                character.TeleportTo(center + across * offset);
            }
        }
    }
}
