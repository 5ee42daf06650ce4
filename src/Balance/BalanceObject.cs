using System;
using UnityEngine;

namespace Balance
{
    /// <summary>
    /// Base of every balance asset. Saves and data files name an asset by AccessName and AccessType
    /// and find it again through BalanceObjectsRuntimeCache.
    /// </summary>
    public abstract class BalanceObject : ScriptableObject
    {
        public string AccessName
        {
            get { return this.name; }
        }

        public virtual Type AccessType
        {
            get { return this.GetType(); }
        }
    }
}
