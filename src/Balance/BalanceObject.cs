using System;
using FullInspector;

namespace Balance
{
    /// <summary>
    /// Base of every balance asset, kept through FullInspector (so interface-typed and auto-property
    /// members are data too). Saves and data files name an asset by AccessName and AccessType and find
    /// it again through BalanceObjectsRuntimeCache.
    /// </summary>
    public abstract class BalanceObject : BaseScriptableObject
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
