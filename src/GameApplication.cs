using System.Collections;

/// <summary>
/// Base of the application object. Initialize is started when it awakes and sets IsInitialized
/// when done.
/// </summary>
public abstract class GameApplication : SingletonPrefabObj<GameApplication>
{
    public bool IsInitialized { get; protected set; }

    protected override void AwakeSingleton()
    {
        StartCoroutine(Initialize());
    }

    public abstract IEnumerator Initialize();
}
