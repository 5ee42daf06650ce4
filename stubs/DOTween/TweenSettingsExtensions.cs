// Stand-in for DOTween's TweenSettingsExtensions: chained settings of a tween.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>True runs the tween on unscaled time, independent of Time.timeScale.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }
    }
}
