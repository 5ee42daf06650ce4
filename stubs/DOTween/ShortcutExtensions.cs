// Stand-in for DOTween's ShortcutExtensions: DO* tweens of transforms and lights (default ease OutQuad).
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.position;
                return t => target.position = from + (endValue - from) * t;
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localPosition;
                return t => target.localPosition = from + (endValue - from) * t;
            });
        }

        /// <summary>Turns to the euler angles by the shortest way on each axis.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            // DOTween's DORotate also takes a RotateMode argument; this one has none and always
            // turns each axis the shortest way.
            return new Tweener(target, duration, () =>
            {
                var from = target.eulerAngles;
                var turn = new Vector3(Mathf.DeltaAngle(from.x, endValue.x), Mathf.DeltaAngle(from.y, endValue.y), Mathf.DeltaAngle(from.z, endValue.z));
                return t => target.rotation = Quaternion.Euler(from + turn * t);
            });
        }

        /// <summary>Shakes the local position through random points (10 a second) fading out, back to the start.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f)
        {
            // DOTween's DOShakePosition also takes vibrato, randomness, snapping and fadeOut
            // arguments; here the vibrato is fixed at ten points a second and the shake always
            // fades out.
            return new Tweener(target, duration, () =>
            {
                var from = target.localPosition;
                int count = Mathf.Max(2, (int)(10f * duration));
                var points = new Vector3[count + 1];
                for (int i = 1; i < count; i++)
                    points[i] = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized * strength * (1f - (float)i / count);
                return t =>
                {
                    float p = t * count;
                    int i = Mathf.Min((int)p, count - 1);
                    target.localPosition = from + points[i] + (points[i + 1] - points[i]) * (p - i);
                };
            }, false);
        }

        public static Tweener DOIntensity(this Light target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.intensity;
                return t => target.intensity = from + (endValue - from) * t;
            });
        }
    }
}
