namespace Balance
{
    /// <summary>
    /// The interface's balance asset, published by GameBalanceSingletones.
    /// </summary>
    public class UISettings : SingletonBalanceObject<UISettings>
    {
    }
}
