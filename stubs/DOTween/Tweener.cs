// Stand-in for DOTween's Tweener: animates one value of a target from its value at start-up to an end value.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public class Tweener : Tween
    {
        readonly Object target;
        readonly float duration;
        readonly bool eased;
        readonly Func<Action<float>> startup;
        Action<float> apply;
        float elapsed;

        /// <summary>startup captures the start values when the tween first runs and returns the setter of its progress.</summary>
        internal Tweener(Object target, float duration, Func<Action<float>> startup, bool eased = true)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.eased = eased;
            DOTweenComponent.Add(this);
        }

        internal override bool Advance(float deltaTime)
        {
            if (target == null)
                return false;
            if (apply == null)
                apply = startup();
            elapsed += deltaTime;
            float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            apply(eased ? t * (2f - t) : t);
            return t < 1f;
        }
    }
}
