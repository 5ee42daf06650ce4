namespace Logs.Internal
{
    /// <summary>
    /// One shared instance per type, created on first use. Holds the settings of each log module.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T instance;

        public static T Instance
        {
            get { return instance ?? (instance = new T()); }
        }
    }
}
