using UnityEngine;

/// <summary>
/// The one instance of T in the scene. Instance finds it on first use; a second instance that
/// awakes while the first is alive removes itself. AwakeSingleton runs on the kept instance only.
/// </summary>
public abstract class SingletonComponent<T> : MonoBehaviour where T : SingletonComponent<T>
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Object.FindObjectOfType<T>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        if (Instance != this)
        {
            LogModule<LogModuleConfigs.Global>.w("Second {0} on {1} destroyed", typeof(T).Name, gameObject.name);
            Destroy(this);
            return;
        }
        AwakeSingleton();
    }

    protected abstract void AwakeSingleton();
}
