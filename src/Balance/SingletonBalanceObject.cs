namespace Balance
{
    /// <summary>
    /// A balance asset with one global instance, published by GameBalanceSingletones.
    /// </summary>
    public abstract class SingletonBalanceObject<T> : BalanceObject<T> where T : SingletonBalanceObject<T>
    {
        public static T Instance { get; set; }
    }
}
