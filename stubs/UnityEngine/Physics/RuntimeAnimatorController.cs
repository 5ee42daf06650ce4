// Stand-in for the engine's RuntimeAnimatorController: holds the clips (a state plays the clip of its name) and the layer names, which are added as they are asked for.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        AnimationClip[] clips = new AnimationClip[0];
        readonly List<string> layers = new List<string> { "Base Layer" };

        public AnimationClip[] animationClips
        {
            get { return Clips(); }
            set { clips = value ?? new AnimationClip[0]; }
        }

        internal virtual AnimationClip[] Clips()
        {
            return clips.ToArray();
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
