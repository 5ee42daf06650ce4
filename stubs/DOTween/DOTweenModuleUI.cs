// Stand-in for DOTween's UI module: DO* tweens of canvas groups, images and rect transforms (default ease OutQuad).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.alpha;
                return t => target.alpha = from + (endValue - from) * t;
            });
        }

        /// <summary>Fades only the alpha of the image's color.</summary>
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.color.a;
                return t =>
                {
                    var color = target.color;
                    color.a = from + (endValue - from) * t;
                    target.color = color;
                };
            });
        }

        /// <summary>
        /// Unlike DOTween's DOSizeDelta, which also takes an optional snapping flag that rounds
        /// sizes to whole numbers, this stub always tweens without rounding.
        /// </summary>
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.sizeDelta;
                return t => target.sizeDelta = from + (endValue - from) * t;
            });
        }
    }
}
