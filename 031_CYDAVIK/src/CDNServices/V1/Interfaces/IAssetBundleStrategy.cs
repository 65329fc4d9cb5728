/*
 * Contract for caching, loading and unloading asset bundles by CDN request, holding the
 * ICDNService it works with in CdnService; every operation reports completion through a promise.
 */
using CYDAVIK.CDNServices.V1.Payloads;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.CDNServices.V1.Interfaces {
    public interface IAssetBundleStrategy {
        ICDNService CdnService { get; set; }
        IPromise<string> CacheBundle(ICDNRequest request);
        IPromise<AssetBundle> GetAssetBundle(ICDNRequest request);
        IPromise UnloadBundle(ICDNRequest request);
        IPromise UnloadBundlePreserve(ICDNRequest request);
        IPromise UnloadAllBundles();
    }
}
