/// <summary>
/// Exposes a locked amount and a Release call for the lock.
/// </summary>
public interface IItemLock
{
    int amount { get; }
    void Release();
}
