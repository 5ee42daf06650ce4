/*
 * Publishes serialized balance assets as global singletons. Reset copies each serialized reference
 * into a public read-only property and into the matching SingletonBalanceObject<T>.Instance, and
 * awake calls Reset once.
 */
using UnityEngine;

public class GameBalanceSingletones : SingletonComponent<GameBalanceSingletones>
{
    [SerializeField]
    private Balance.GameSettings gameSettingInternal;

    [SerializeField]
    private Balance.UISettings uiSettingInternal;

    [SerializeField]
    private CheatSettings cheatSettingInternal;

    [SerializeField]
    private Balance.BalanceObjectsRuntimeCache balanceObjectsRuntimeCache;

    [SerializeField]
    private TableProxy tableProxy;

    public Balance.GameSettings GameSettings { get; private set; }

    public Balance.UISettings UISettings { get; private set; }

    public CheatSettings CheatSettings { get; private set; }

    public Balance.BalanceObjectsRuntimeCache BalanceObjects { get; private set; }

    public TableProxy TableProxy { get; private set; }

    protected override void AwakeSingleton()
    {
        this.Reset();
    }

    /// <summary>
    /// Public, so it can be called again to restore every property and static Instance to these
    /// serialized references after they have been replaced elsewhere.
    /// </summary>
    public void Reset()
    {
        this.GameSettings = this.gameSettingInternal;
        this.UISettings = this.uiSettingInternal;
        this.CheatSettings = this.cheatSettingInternal;
        this.BalanceObjects = this.balanceObjectsRuntimeCache;
        this.TableProxy = this.tableProxy;
        // Code that reads SingletonBalanceObject<T>.Instance before this component wakes sees
        // whatever value was set earlier. A null serialized field publishes null.
        Balance.SingletonBalanceObject<Balance.GameSettings>.Instance = this.GameSettings;
        Balance.SingletonBalanceObject<Balance.UISettings>.Instance = this.UISettings;
        Balance.SingletonBalanceObject<CheatSettings>.Instance = this.CheatSettings;
        Balance.SingletonBalanceObject<Balance.BalanceObjectsRuntimeCache>.Instance = this.BalanceObjects;
        Balance.SingletonBalanceObject<TableProxy>.Instance = this.TableProxy;
    }
}
