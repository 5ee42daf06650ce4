/// <summary>
/// Plain (non-component) singleton, created on first use of Instance.
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T instance;

    public static T Instance
    {
        get { return instance ?? (instance = new T()); }
    }
}
