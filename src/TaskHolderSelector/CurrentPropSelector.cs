/*
 * Ignores the input and asks the world for props entities matching the configured props list. The
 * result is copied into a list at call time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TaskHolderSelector
{
    public class CurrentPropSelector : ITaskHolderSelector
    {
        [SerializeField]
        private List<Balance.CommonProps> props;

        [SerializeField]
        private bool inCameraFrame;

        public IEnumerable<ITaskHolder> GetTaskHolders(IEnumerable<ITaskHolder> taskHolders)
        {
            // Without inCameraFrame, null is passed as the condition.
            IEnumerable<PropsEntity> resultsProps = inCameraFrame ?
                R.game.world.FindPropsEntities(props, CameraFrameCondition) :
                R.game.world.FindPropsEntities(props, null);

            var query = resultsProps.ToList().ConvertAll(entity => { return entity as ITaskHolder; });

            return query;
        }

        private bool CameraFrameCondition(IProps prop)
        {
            if (!inCameraFrame)
                return true;

            // The position is projected to main-camera viewport coordinates, and the prop is kept
            // only if its x and y fall inside the 0 to 1 unit rectangle.
            var viewportPoint = Camera.main.WorldToViewportPoint(prop.transform.position);
            var frameRect = new Rect(0, 0, 1, 1);
            return frameRect.Contains(viewportPoint);
        }
    }
}
