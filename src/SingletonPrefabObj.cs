using UnityEngine;

/// <summary>
/// Application-wide object made from the prefab named after T in Resources. It is kept across
/// scenes; the first one to awake is registered and later copies destroy themselves.
/// </summary>
public abstract class SingletonPrefabObj<T> : MonoBehaviour where T : SingletonPrefabObj<T>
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
            if (instance == null)
            {
                GameObject created = (GameObject)Object.Instantiate(Resources.Load<GameObject>(typeof(T).Name));
                instance = created.GetComponent<T>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = (T)this;
        DontDestroyOnLoad(gameObject);
        AwakeSingleton();
    }

    protected abstract void AwakeSingleton();
}
