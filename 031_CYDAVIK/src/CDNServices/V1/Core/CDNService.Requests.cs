/*
 * Finds a request's asset through the manifest lookup, then reads it from one of three places: the
 * streaming assets copy, a cache file downloaded when the manifest holds a crc for the rendered
 * path, or the versioned CDN address. Text and bytes share LoadFromManifest with a loader
 * delegate, while audio clips take their own route with hand-built promise forwarding. The include
 * walk tries a manifest's Include entries one at a time, recording visited paths so no manifest is
 * tried twice in one lookup. Where the code wires it, a cancel on the outer promise is passed to
 * whichever inner promise it waits on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CYDAVIK.AssetServices.V1.Core;
using CYDAVIK.CDNServices.V1.Interfaces;
using CYDAVIK.CDNServices.V1.Payloads;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.CDNServices.V1.Core
{
    /// <summary>
    /// The request forms of the loads, the walk through included manifests and the download into
    /// the cache.
    /// </summary>
    public partial class CDNService
    {
        /// <summary>
        /// Unlike GetText and GetBytes, the cached branch goes through
        /// DownloadToAndLoadAudioClipFromCache with the request's cache key instead of CacheBytes;
        /// a failed manifest lookup fails the clip promise.
        /// </summary>
        public IPromise<AudioClip> GetAudioClip(ICDNRequest request)
        {
            var promise = new Promise<AudioClip>("CdnServices: GetAudioClip, manifestPath: " + request.Path + ", key: " + request.Key);
            var manifestPromise = GetAssetManifestResult(request.Path, request)
                .Then(result =>
                {
                    if (ShouldLoadFromStreamingAssets(request, result))
                    {
                        LoadAudioClipFromPath(new Uri(GetStreamingAssetsPathForRequest(request)), promise);
                    }
                    else if (result.AssetManifest.HasCrc(result.RenderedPath))
                    {
                        DownloadToAndLoadAudioClipFromCache(request, result, GetCacheKey(request, result), promise);
                    }
                    else
                    {
                        LoadAudioClipFromPath(GetFullUri(result.VersionedRenderedPath), promise);
                    }
                })
                .Catch(promise.Fail);

            // A cancel reaches the manifest lookup; LoadAudioClipFromPath adds its own handler on
            // the same promise for the later load stage.
            promise.CancelRequested += delegate(object sender, Promises.V1.Core.Events.PromiseCancelRequestedEventArgs args) { manifestPromise.RequestCancel(); };
            return promise;
        }

        private void LoadAudioClipFromPath(Uri uri, IPromise<AudioClip> promise)
        {
            var assetPromise = _remoteAssetService.RequestAudioClip(new RemoteAssetRequest(uri));
            assetPromise.Then(clip => promise.Resolve(clip)).Catch(promise.Fail);
            // Load progress is copied onto the clip promise, so callers see one progress stream.
            assetPromise.Progress(progress => promise.SetProgress(progress));
            promise.CancelRequested += delegate(object sender, Promises.V1.Core.Events.PromiseCancelRequestedEventArgs args) { assetPromise.RequestCancel(); };
        }

        public IPromise<string> GetText(ICDNRequest request)
        {
            return LoadFromManifest(request, uri => _remoteAssetService.RequestText(new RemoteAssetRequest(uri)));
        }

        public IPromise<byte[]> GetBytes(ICDNRequest request)
        {
            return LoadFromManifest(request, uri => _remoteAssetService.RequestBytes(new RemoteAssetRequest(uri)));
        }

        /// <summary>
        /// The address the asset is read from: the streaming assets copy when it applies, otherwise
        /// the versioned CDN address. Nothing is downloaded.
        /// </summary>
        public IPromise<Uri> GetUrl(ICDNRequest request)
        {
            // Only the streaming assets and CDN branches exist here: an asset whose manifest has a
            // crc still yields its CDN address, not a cache file.
            return GetAssetManifestResult(request.Path, request).Chain(result => Promise<Uri>.Resolved(
                ShouldLoadFromStreamingAssets(request, result)
                    ? new Uri(GetStreamingAssetsPathForRequest(request))
                    : GetFullUri(result.VersionedRenderedPath)));
        }

        /// <summary>
        /// Loads from the streaming assets copy when it applies, from the cache file when the
        /// manifest has a crc for the asset, otherwise straight from the CDN.
        /// </summary>
        private IPromise<T> LoadFromManifest<T>(ICDNRequest request, Func<Uri, IPromise<T>> load)
        {
            // Chain makes the returned promise follow whichever load the branch starts.
            return GetAssetManifestResult(request.Path, request).Chain(result =>
            {
                if (ShouldLoadFromStreamingAssets(request, result))
                {
                    return load(new Uri(GetStreamingAssetsPathForRequest(request)));
                }
                if (result.AssetManifest.HasCrc(result.RenderedPath))
                {
                    // CacheBytes resolves to the cache file's path, and the same loader then reads
                    // that local file.
                    return CacheBytes(request).Chain(cacheFilePath => load(new Uri(cacheFilePath)));
                }
                return load(GetFullUri(result.VersionedRenderedPath));
            });
        }

        /// <summary>
        /// Tries the included manifests from index on, skipping those this lookup has already
        /// visited; the first that yields the key resolves the promise.
        /// </summary>
        private void OnAttemptIncludeForAssetManifestResult(IAssetManifest assetManifest, ICDNRequest cdnRequest, IPromise<IAssetManifestResult> promise, int index, List<string> visitedManifests)
        {
            // Skips includes this lookup already visited; with Include [A, B, C] and A visited,
            // index moves from 0 to 1 and B is tried.
            while (index < assetManifest.Include.Count && visitedManifests.Contains(assetManifest.Include[index]))
            {
                index++;
            }

            // Every include was visited or tried, so the lookup fails through
            // OnAssetManifestResultFailed.
            if (index >= assetManifest.Include.Count)
            {
                OnAssetManifestResultFailed(assetManifest, cdnRequest, promise);
                return;
            }

            var includePath = assetManifest.Include[index];
            // Recorded before the nested lookup starts, so an include pointing back at this path
            // is skipped; the list is shared by the whole lookup, including every nested include.
            visitedManifests.Add(includePath);
            var includePromise = GetAssetManifestResultInternal(includePath, cdnRequest, visitedManifests);
            includePromise.Then(result => promise.Resolve(result))
                .Catch(e => OnAttemptIncludeForAssetManifestResult(assetManifest, cdnRequest, promise, index + 1, visitedManifests));
            // Each attempt adds one more handler to the same promise, so a cancel reaches every
            // include promise started so far.
            promise.CancelRequested += delegate(object sender, Promises.V1.Core.Events.PromiseCancelRequestedEventArgs args) { includePromise.RequestCancel(); };
        }

        /// <summary>
        /// Downloads the asset into a cache file named from its cache key and checksum, and keeps
        /// the entry once the download is complete.
        /// </summary>
        private void DownloadBytesToCache(ICDNRequest request, IAssetManifestResult result, string cacheKey, string checksum, int size, IPromise<string> promise, Uri assetUri)
        {
            // For cacheKey "/audio/intro.mp3" and checksum "abc", the format gets "audio/intro",
            // "abc" and "mp3".
            var fileName = string.Format(_cacheFormat, Path.ChangeExtension(cacheKey, null).TrimStart('/'), checksum, Path.GetExtension(cacheKey).TrimStart('.'));
            var cacheFile = _cacheService.Add(cacheKey, checksum, fileName);
            var downloadPromise = _remoteAssetService.CacheBytes(new RemoteAssetRequest(assetUri), cacheFile.FilePath);
            downloadPromise.Progress(progress => promise.SetProgress(progress));
            downloadPromise.Then(() =>
                {
                    // The cache is saved only after the file is fully written.
                    _cacheService.Save();
                    promise.Resolve(cacheFile.FilePath);
                })
                .Catch(e =>
                {
                    // A failed download undoes the Add above and the request's stored CacheBytes
                    // promise before the failure reaches callers.
                    _cacheService.Remove(cacheFile);
                    RemoveCachedCacheBytesPromise(request);
                    promise.Fail(e);
                });
            promise.CancelRequested += delegate(object sender, Promises.V1.Core.Events.PromiseCancelRequestedEventArgs args) { downloadPromise.RequestCancel(); };
        }
    }
}
