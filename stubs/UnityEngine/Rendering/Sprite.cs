// Stand-in for the engine's Sprite: a rectangle of a texture.
namespace UnityEngine
{
    /// <summary>
    /// pivot keeps the normalised value passed to Create, whereas Unity reports Sprite.pivot in
    /// pixels.
    /// </summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }
    }
}
