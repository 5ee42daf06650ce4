using System;
using Object = UnityEngine.Object;

namespace Balance
{
    /// <summary>
    /// Reference from balance data to an engine asset (sprite, prefab, clip...); reads as the asset itself.
    /// </summary>
    [Serializable]
    public class AssetRef<T> where T : Object
    {
        public T asset;

        public static implicit operator T(AssetRef<T> assetRef)
        {
            return assetRef == null ? null : assetRef.asset;
        }
    }
}
