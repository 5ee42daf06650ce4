using System;
using System.Collections.Generic;
using UnityEngine;

namespace Balance
{
    /// <summary>
    /// Registry of the loaded balance assets: saves and data files name an asset by type and name,
    /// and this finds the live instance.
    /// </summary>
    public class BalanceObjectsRuntimeCache : SingletonBalanceObject<BalanceObjectsRuntimeCache>
    {
        [SerializeField]
        private List<BalanceObject> balanceObjects = new List<BalanceObject>();

        public void Add(BalanceObject balanceObject)
        {
            if (!this.balanceObjects.Contains(balanceObject))
            {
                this.balanceObjects.Add(balanceObject);
            }
        }

        /// <summary>
        /// type is the saved AccessType; an asset of a subclass answers for its base type too.
        /// </summary>
        public bool GetBalanceObject(Type type, string balanceObjectName, out BalanceObject balanceObject)
        {
            balanceObject = null;
            if (type == null)
            {
                return false;
            }
            foreach (var candidate in this.balanceObjects)
            {
                if (candidate != null && type.IsInstanceOfType(candidate) && candidate.AccessName == balanceObjectName)
                {
                    balanceObject = candidate;
                    return true;
                }
            }
            return false;
        }
    }
}
