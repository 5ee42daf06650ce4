using System;

namespace Balance
{
    /// <summary>
    /// A balance asset of kind T; subclasses of T (Madness of Effect...) are saved and found as T.
    /// </summary>
    public abstract class BalanceObject<T> : BalanceObject where T : BalanceObject<T>
    {
        public override Type AccessType
        {
            get { return typeof(T); }
        }
    }
}
