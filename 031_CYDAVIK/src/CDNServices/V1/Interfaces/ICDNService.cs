/*
 * Central CDN contract: it takes a root URI with a version and named variables, fetches or parses
 * asset manifests, decides per request whether to serve from StreamingAssets, and loads, caches
 * and unloads assets as promises. Assets are reachable through two overload families. The older
 * one is keyed by manifest path and key and marked Obsolete. The newer one takes an ICDNRequest,
 * which ICDNRequestFactory builds from those same two strings.
 */
using System;
using CYDAVIK.CDNServices.V1.Payloads;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.CDNServices.V1.Interfaces {
    public interface ICDNService {
        string StreamingAssetsPath { get; set; }

        void SetRoot(Uri uri, string version);

        void SetVariable(string key, string value);

        IPromise<IAssetManifest> GetAssetManifest(string path);

        IPromise<IAssetManifestResult> GetAssetManifestResult(
            string path,
            ICDNRequest request);

        /// <summary>
        /// Synchronous: builds a manifest from text already in hand rather than from a path.
        /// </summary>
        IAssetManifest GetAssetManifestFromContents(string contents);

        /// <summary>
        /// Synchronous counterpart of GetAssetManifestResult for a manifest already loaded,
        /// combining it with the request into a result.
        /// </summary>
        IAssetManifestResult GenerateAssetManifestResult(
            ICDNRequest cdnRequest,
            IAssetManifest assetManifest);

        IAssetManifest GetStreamingAssetsManifest(ICDNRequest cdnRequest);

        /// <summary>
        /// Takes both the request and its manifest result, so the choice can depend on what the CDN
        /// manifest holds for that key.
        /// </summary>
        bool ShouldLoadFromStreamingAssets(
            ICDNRequest cdnRequest,
            IAssetManifestResult cdnAssetManifestResult);

        string GetStreamingAssetsPathForRequest(ICDNRequest cdnRequest);

        /// <summary>
        /// Registers a StreamingAssets manifest under the given manifest path.
        /// </summary>
        void AddStreamingAssetsManifest(string manifestPath, IAssetManifest assetManifest);

        /// <summary>
        /// The Obsolete overloads below draw a compiler warning at each call site; each has an
        /// ICDNRequest twin further down, reached by building the request with
        /// ICDNRequestFactory.Create(manifestPath, key).
        /// </summary>
        [Obsolete("Use ICDNRequest variation.")]
        IPromise<AssetBundle> GetAssetBundle(string manifestPath, string key);

        [Obsolete("Use ICDNRequest variation.")]
        IPromise<AudioClip> GetAudioClip(string manifestPath, string key);

        [Obsolete("Use ICDNRequest variation.")]
        IPromise<Texture2D> GetTexture(string manifestPath, string key);

        [Obsolete("Use ICDNRequest variation.")]
        IPromise<string> GetText(string manifestPath, string key);

        [Obsolete("Use ICDNRequest variation.")]
        IPromise<Uri> GetUrl(string manifestPath, string key);

        [Obsolete("Use ICDNRequest variation.")]
        IPromise<byte[]> GetBytes(string manifestPath, string key);

        /// <summary>
        /// Resolves with a string rather than the bytes themselves.
        /// </summary>
        [Obsolete("Use ICDNRequest variation.")]
        IPromise<string> CacheBytes(string manifestPath, string key);

        IPromise<AssetBundle> GetAssetBundle(ICDNRequest request);

        IPromise<AudioClip> GetAudioClip(ICDNRequest request);

        IPromise<Texture2D> GetTexture(ICDNRequest request);

        IPromise<string> GetText(ICDNRequest request);

        IPromise<Uri> GetUrl(ICDNRequest request);

        IPromise<byte[]> GetBytes(ICDNRequest request);

        IPromise<string> CacheBytes(ICDNRequest request);
        
        /// <summary>
        /// Same signature as IAssetBundleStrategy.CacheBundle.
        /// </summary>
        IPromise<string> CacheBundle(ICDNRequest request);

        /// <summary>
        /// Synchronous unload; UnloadBundleAsnyc below is the promise-returning form with the same
        /// arguments.
        /// </summary>
        void UnloadBundle(string manifestPath, string key);

        IPromise UnloadBundleAsnyc(string manifestPath, string key);

        Uri GetFullUri(string relativePath);

        /// <summary>
        /// Needs the manifest result as well as the request, so a cache key can only be formed once
        /// that manifest result exists.
        /// </summary>
        string GetCacheKey(ICDNRequest request,
            IAssetManifestResult assetManifestResult);

        void UnloadBundlePreserve(string manifestPath, string key);

        [Obsolete("Use Async")]
        IPromise UnloadBundlePreserveAsync(string manifestPath, string key);

        /// <summary>
        /// Obsolete in favor of UnloadAllBundlesAsync, which returns a promise instead of void.
        /// </summary>
        [Obsolete("Use Async")]
        void UnloadAllBundles();

        IPromise UnloadAllBundlesAsync();

        /// <summary>
        /// Manifest unloads are separate calls from the bundle unloads above.
        /// </summary>
        void UnloadManifest(string manifestPath);

        void UnloadAllManifests();
    }
}
