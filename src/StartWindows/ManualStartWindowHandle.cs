/*
 * Start window handle whose activity is the public Active flag, which whoever holds the handle
 * sets directly.
 */
namespace StartWindows
{
    public class ManualStartWindowHandle : IStartWindowHandle
    {
        public bool Active = false;

        public bool IsActive()
        {
            return Active;
        }
    }
}
