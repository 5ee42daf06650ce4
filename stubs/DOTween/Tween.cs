// Stand-in for DOTween's Tween: base of the running animations the hidden DOTween driver advances each frame.
namespace DG.Tweening
{
    public abstract class Tween
    {
        internal bool isIndependentUpdate;

        /// <summary>Advances the tween; false once it has completed or its target is gone.</summary>
        internal abstract bool Advance(float deltaTime);
    }
}
