// Stand-in for UnityEngine.AssetBundle and its cache types: a downloaded bundle is named after its URL and its assets
// are read through the asset store from Assets/AssetBundles/<bundle name>/<asset name>.
using System;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal AssetBundle(string bundleName)
        {
            name = bundleName;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return AssetStore.Load("AssetBundles/" + this.name + "/" + name, typeof(T)) as T;
        }

        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            T asset = LoadAsset<T>(name);
            return asset != null ? new[] { asset } : new T[0];
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            AssetBundleRequest request = new AssetBundleRequest();
            int frame = Time.frameCount;
            PackageLoop.Add(() =>
            {
                if (Time.frameCount <= frame)
                {
                    return false;
                }
                request.asset = LoadAsset<T>(name);
                request.Complete();
                return true;
            });
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public struct CachedAssetBundle
    {
        public CachedAssetBundle(string name, Hash128 hash)
        {
            this.name = name;
            this.hash = hash;
        }

        public string name { get; set; }
        public Hash128 hash { get; set; }
    }

    // Bundles are not kept on disk here, so there is never another cached version to clear.
    public sealed class Caching
    {
        public static bool ClearOtherCachedVersions(string assetBundleName, Hash128 hash)
        {
            return true;
        }
    }
}
