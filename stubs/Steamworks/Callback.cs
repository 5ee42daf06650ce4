// Stand-in for Steamworks.NET: Steam is not running on this machine.
namespace Steamworks
{
    // With no Steam client nothing is ever dispatched, so the handler is never called.
    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private Callback()
        {
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>();
        }
    }
}
