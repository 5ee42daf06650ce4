// Stand-in for the editor's state graph of an animator controller (UnityEditor.Animations), as the engine plays it: a state
// named by its clip, with its behaviours and its transitions, and conditions on the controller's parameters.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimatorState
    {
        public string name;
        public StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
        public AnimatorStateTransition[] transitions = new AnimatorStateTransition[0];
    }

    [Serializable]
    public class AnimatorStateTransition
    {
        public string destinationState;
        // Taken only once the source state's clip has played to its end.
        public bool hasExitTime;
        public AnimatorCondition[] conditions = new AnimatorCondition[0];
    }

    [Serializable]
    public class AnimatorCondition
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;
    }

    public enum AnimatorConditionMode
    {
        If = 1,
        IfNot = 2,
        Greater = 3,
        Less = 4,
        Equals = 6,
        NotEqual = 7
    }
}
