// Stand-in for the engine's Texture base: an asset with a pixel size.
namespace UnityEngine
{
    public class Texture : Object
    {
        protected int w, h;
        public int width => w;
        public int height => h;
    }
}
