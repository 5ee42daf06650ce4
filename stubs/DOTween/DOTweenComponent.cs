// Stand-in for DOTween's hidden driver: a kept-on-load object whose Update advances every active tween.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent instance;
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                instance = go.AddComponent<DOTweenComponent>();
                DontDestroyOnLoad(go);
            }
            tweens.Add(tween);
        }

        /// <summary>
        /// Every tween advances here in Update; DOTween's own driver also advances tweens set to
        /// late or fixed update.
        /// </summary>
        void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                bool running;
                try
                {
                    running = tween.Advance(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween was killed after an error: " + e.Message);
                    running = false;
                }
                if (!running)
                    tweens.Remove(tween);
            }
        }
    }
}
