using System;

namespace Balance
{
    /// <summary>
    /// Reference to a balance asset from a scene object, stored by name and type like saves do.
    /// </summary>
    [Serializable]
    public class BalanceRef<T> where T : BalanceObject
    {
        public T balanceObject;
    }
}
