/*
 * Loads assets from Unity asset bundles by bundle name and asset path, with an optional sub-asset,
 * or through an AssetRef, either at once or as a coroutine. It also reports the bundle version,
 * description and sources, and whether a bundle is loaded.
 */
using System.Collections;
using System.Collections.Generic;
using Balance;
using UnityEngine;
using UnityEngine.SceneManagement;

public interface IAssetBundleAccessor
{
    string AssetBundlesVersion { get; }
    string AssetBundlesSourceWithVersion { get; }
    string AssetBundlesDescription { get; }
    Dictionary<string, string> AssetBundlesSources { get; }
    /// <summary>
    /// Object here means UnityEngine.Object, because UnityEngine is imported and System is not.
    /// </summary>
    T Load<T>(string assetBundleName, string assetPath, string subAsset = null) where T : Object;
    void Load<T>(AssetRef<T> assetRef) where T : Object;
    IEnumerator LoadAsync<T>(AssetRef<T> assetRef) where T : Object;
    bool IsBundleLoaded(string assetBundleName);
}
