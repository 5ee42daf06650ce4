// Stand-in for the engine's AnimatorOverrideController: a controller that plays its base controller with some clips replaced.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Lacks the engine's overridesCount, GetOverrides and ApplyOverrides, so overrides go through
    /// the indexers only.
    /// </summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        AnimationClip[] Originals
        {
            get { return runtimeAnimatorController == null ? new AnimationClip[0] : runtimeAnimatorController.Clips(); }
        }

        public AnimationClip this[string name]
        {
            get { return this[Originals.FirstOrDefault(c => c != null && c.name == name)]; }
            set { this[Originals.FirstOrDefault(c => c != null && c.name == name)] = value; }
        }

        public AnimationClip this[AnimationClip clip]
        {
            get { return clip != null && overrides.TryGetValue(clip, out var o) && o != null ? o : clip; }
            set
            {
                if (clip != null && Originals.Contains(clip))
                    overrides[clip] = value;
            }
        }

        public AnimationClipPair[] clips
        {
            get { return Originals.Select(c => new AnimationClipPair { originalClip = c, overrideClip = this[c] }).ToArray(); }
        }

        internal override AnimationClip[] Clips()
        {
            return Originals.Select(c => this[c]).ToArray();
        }

        internal override RuntimeAnimatorController Graph
        {
            get { return runtimeAnimatorController == null ? this : runtimeAnimatorController.Graph; }
        }

        internal override List<string> Layers
        {
            get { return runtimeAnimatorController == null ? base.Layers : runtimeAnimatorController.Layers; }
        }

        internal override AnimationClip Motion(string stateName)
        {
            return runtimeAnimatorController == null ? null : this[runtimeAnimatorController.Motion(stateName)];
        }
    }
}
