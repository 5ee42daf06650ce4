// Stand-in for the engine's RuntimeAnimatorController: holds the clips (a state plays the clip of its name) and the layer names, which are added as they are asked for,
// and the base layer's state graph as the editor builds it: parameters with their defaults, the default state, the states and the transitions from any state.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        AnimationClip[] clips = new AnimationClip[0];
        readonly List<string> layers = new List<string> { "Base Layer" };

        [SerializeField]
        AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
        [SerializeField]
        string defaultState;
        [SerializeField]
        AnimatorState[] states = new AnimatorState[0];
        [SerializeField]
        AnimatorStateTransition[] anyStateTransitions = new AnimatorStateTransition[0];

        public AnimationClip[] animationClips
        {
            get { return Clips(); }
            set { clips = value ?? new AnimationClip[0]; }
        }

        internal virtual AnimationClip[] Clips()
        {
            return clips.ToArray();
        }

        // The controller whose state graph this one plays: itself, or the base of an override.
        internal virtual RuntimeAnimatorController Graph
        {
            get { return this; }
        }

        internal AnimatorControllerParameter[] Parameters
        {
            get { return parameters ?? new AnimatorControllerParameter[0]; }
        }

        internal string DefaultState
        {
            get { return defaultState; }
        }

        internal AnimatorState[] States
        {
            get { return states ?? new AnimatorState[0]; }
        }

        internal AnimatorStateTransition[] AnyStateTransitions
        {
            get { return anyStateTransitions ?? new AnimatorStateTransition[0]; }
        }

        internal virtual List<string> Layers
        {
            get { return layers; }
        }

        internal virtual AnimationClip Motion(string stateName)
        {
            return clips.FirstOrDefault(c => c != null && c.name == stateName);
        }
    }
}
