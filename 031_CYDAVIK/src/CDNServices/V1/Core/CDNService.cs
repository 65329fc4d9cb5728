/*
 * Turns a manifest path plus a key into a concrete asset: a CDN URL, a file in the local cache, or
 * a file under StreamingAssetsPath. Manifests are fetched once per variable-substituted path and
 * memoized as promises, so concurrent and later callers share one download. Each request looks up
 * its key in the manifest, or hands off to include handling when the key is absent. The resulting
 * path gets variable substitution and then a version prefix. Textures prefer a streaming-asset
 * copy whose CRC matches, otherwise go through CacheBytes when a CRC exists, otherwise load
 * straight from the CDN. SetRoot must run first, because every remote URI is combined with the
 * root it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CYDAVIK.AssetServices.V1.Core;
using CYDAVIK.AssetServices.V1.Exceptions;
using CYDAVIK.AssetServices.V1.Interfaces;
using CYDAVIK.CacheServices.V1.Payloads;
using CYDAVIK.CDNServices.V1.Exceptions;
using CYDAVIK.CDNServices.V1.Interfaces;
using CYDAVIK.CacheServices.V1.Interfaces;
using CYDAVIK.CacheServices.V1.Exceptions;
using CYDAVIK.CDNServices.V1.Payloads;
using CYDAVIK.CDNServices.V1.Utility;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.Core.SerializationService.Json;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using UnityEngine;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Promises.V1.Core.Exceptions;

namespace CYDAVIK.CDNServices.V1.Core
{
    public partial class CDNService : ICDNService
    {
        /// <summary>
        /// Unversioned manifest location relative to the root; a path of "ui" becomes
        /// "ui/manifest.json".
        /// </summary>
        private const string _manifestFormat = "{0}/manifest.json";
        /// <summary>
        /// Versioned manifest location; version "v12" and path "ui" give "v12/ui/manifest.json".
        /// </summary>
        private const string _manifestFormatVersioned = "{0}/{1}/manifest.json";
        private const string _streamingAssetsFormat = "file://{0}/{1}";
        private const string _cacheFormat = "{0}.{1}.{2}";
        private const string _obsoleteCrcKeyFormat = "{0}-{1}";
        private const string _platformKey = "{platform}";
        /// <summary>
        /// Yields a rooted versioned path; version "v12" and path "img/a.png" give
        /// "/v12/img/a.png".
        /// </summary>
        private const string _prependVersionFormat = "/{0}/{1}";
        /// <summary>
        /// Matches paths that already start with a version segment, with an optional leading slash.
        /// "/v1.2/x.png" and "v3/x" match, while "video/x" does not, because the character after
        /// "v" must be a digit or a dot.
        /// </summary>
        private const string _versionRegex = @"^(\/?v[0-9\.]+\/)";

        private readonly IRemoteAssetService _remoteAssetService;
        private readonly ICacheService _cacheService;
        private readonly IJsonService _jsonService;
        private readonly ICDNRequestFactory _cdnRequestFactory;
        private readonly IAssetBundleStrategy _assetBundleStrategy;
        private readonly ILogService _logService;

        /// <summary>
        /// Parsed manifests keyed by substituted path; the first manifest stored for a path is kept
        /// and returned on later loads of that path.
        /// </summary>
        private readonly Dictionary<string, IAssetManifest> _manifests = new Dictionary<string, IAssetManifest>();
        /// <summary>
        /// Literal substring replacements applied to manifest paths and rendered asset paths, set
        /// through SetVariable.
        /// </summary>
        private readonly Dictionary<string, string> _variables = new Dictionary<string, string>();
        /// <summary>
        /// Manifest promises keyed by substituted path. Successful entries stay so later calls
        /// reuse them, while failures are removed so the next call retries the download.
        /// </summary>
        private readonly Dictionary<string, IPromise<IAssetManifest>> _cachedAssetManifestPromises = new Dictionary<string, IPromise<IAssetManifest>>();
        /// <summary>
        /// CacheBytes promises keyed as "path/key". Entries are removed on failure or cancel, so
        /// concurrent requests for one asset share a single cache download.
        /// </summary>
        private readonly Dictionary<string, IPromise<string>> _cachedCacheBytesPromises = new Dictionary<string, IPromise<string>>();
        /// <summary>
        /// Texture promises keyed as "path/key". They are held only until the manifest step has
        /// dispatched the load.
        /// </summary>
        private readonly Dictionary<string, IPromise<Texture2D>> _cachedTexturePromises = new Dictionary<string, IPromise<Texture2D>>();

        /// <summary>
        /// Manifests describing files bundled under StreamingAssetsPath, keyed by the request path
        /// they stand in for.
        /// </summary>
        private readonly Dictionary<string, IAssetManifest> _streamingAssetManifests = new Dictionary<string, IAssetManifest>();
        private IAssetManifest _streamingAssetsManifest;
        
        private string _cdnRoot = string.Empty;
        private string _version = string.Empty;
        
        /// <summary>
        /// Null or empty turns off every streaming-assets lookup in ShouldLoadFromStreamingAssets.
        /// </summary>
        public string StreamingAssetsPath { get; set; } = null;

        /// <summary>
        /// Carries the manifest that answered a request, plus both the plain path and the
        /// version-prefixed path of the asset.
        /// </summary>
        public class AssetManifestResult : IAssetManifestResult
        {
            public IAssetManifest AssetManifest { get; set; }
            public string RenderedPath { get; set; }
            public string VersionedRenderedPath { get; set; }
        }
        
        /// <summary>
        /// Besides storing its dependencies, the constructor gives the bundle strategy a reference
        /// back to this service, so the strategy can call back into it.
        /// </summary>
        public CDNService(IRemoteAssetService remoteAssetService, ICacheService cacheService, IJsonService jsonService, ICDNRequestFactory cdnRequestFactory, IAssetBundleStrategy assetBundleStrategy, ILogService logService)
        {
            _remoteAssetService = remoteAssetService;
            _cacheService = cacheService;
            _jsonService = jsonService;
            _cdnRequestFactory = cdnRequestFactory;
            _assetBundleStrategy = assetBundleStrategy;
            _logService = logService;
            
            _assetBundleStrategy.CdnService = this;
        }
        
        /// <summary>
        /// Normalizes the root and version used by every remote URI. One trailing slash is cut from
        /// the root, and every slash is stripped from the version, so "v2/" becomes "v2". An empty
        /// version turns versioning off in GetAssetManifest and PrependCdnVersionToRenderedPath.
        /// </summary>
        public void SetRoot(Uri uri, string version)
        {
            _cdnRoot = uri.ToString();
            _cdnRoot = _cdnRoot.EndsWith("/") ? _cdnRoot.Substring(0, _cdnRoot.Length - 1) : _cdnRoot;
            _version = version;
            _version = _version.Contains("/") ? _version.Replace("/", string.Empty) : _version;
        }

        /// <summary>
        /// Returns the registered streaming manifest for the request's path, or null when none was
        /// added.
        /// </summary>
        public IAssetManifest GetStreamingAssetsManifest(ICDNRequest cdnRequest)
        {
            if (_streamingAssetManifests.ContainsKey(cdnRequest.Path))
            {
                return _streamingAssetManifests[cdnRequest.Path];
            }
            
            return null;
        }

        /// <summary>
        /// Returns true only when all of these hold: a streaming path is set, a streaming manifest
        /// for the request path contains the key, and that manifest has a CRC for its rendered path
        /// that equals the CDN manifest's CRC. A CRC mismatch logs and returns false, while a
        /// missing CRC returns false without logging.
        /// </summary>
        public bool ShouldLoadFromStreamingAssets(ICDNRequest cdnRequest, IAssetManifestResult cdnAssetManifestResult)
        {
            if (string.IsNullOrEmpty(StreamingAssetsPath))
            {
                return false;
            }
            
            var streamingAssetsManifest = GetStreamingAssetsManifest(cdnRequest);
            if (streamingAssetsManifest != null && streamingAssetsManifest.HasKey(cdnRequest.Key))
            {
                var streamingAssetManifestResult = GenerateAssetManifestResult(cdnRequest, streamingAssetsManifest);
                if (streamingAssetsManifest.HasCrc(streamingAssetManifestResult.RenderedPath))
                {
                    // The CDN side is read from the passed result, so the caller must already hold
                    // the CDN manifest result for the same request.
                    if (streamingAssetsManifest.GetCrc(streamingAssetManifestResult.RenderedPath) == cdnAssetManifestResult.AssetManifest.GetCrc(cdnAssetManifestResult.RenderedPath))
                    {
                        return true;
                    }
            
                    _logService.Info("CdnService: Skipping streaming assets since newer asset is available for: " + cdnRequest.Path + " => " + cdnRequest.Key);
                }
            }

            return false;
        }

        /// <summary>
        /// Expects a streaming manifest to exist for the request, as ShouldLoadFromStreamingAssets
        /// has checked. It uses the unversioned RenderedPath, since bundled files carry no version
        /// folder.
        /// </summary>
        public string GetStreamingAssetsPathForRequest(ICDNRequest cdnRequest)
        {
            var assetManifest = GetStreamingAssetsManifest(cdnRequest);
            var assetManifestResult = GenerateAssetManifestResult(cdnRequest, assetManifest);
            return string.Format(_streamingAssetsFormat, StreamingAssetsPath, assetManifestResult.RenderedPath);
        }

        /// <summary>
        /// Adds the variable or overwrites its existing value; the change affects only paths
        /// rendered afterwards.
        /// </summary>
        public void SetVariable(string key, string value)
        {
            if (!_variables.ContainsKey(key))
            {
                _variables.Add(key, value);
            }
            else
            {
                _variables[key] = value;
            }
        }

        private string ParseVariables(string input)
        {
            return ParseVariables(input, _variables);
        }

        /// <summary>
        /// Each key is replaced in turn, in the dictionary's enumeration order. With {"{platform}":
        /// "android"}, "bundles/{platform}/ui" becomes "bundles/android/ui". A null input stays
        /// null, and a null dictionary leaves the input unchanged.
        /// </summary>
        private string ParseVariables(string input, IDictionary<string, string> variables)
        {
            if (variables != null)
            {
                foreach (var key in variables.Keys)
                {
                    input = input?.Replace(key, variables[key]);
                }
            }

            return input;
        }

        /// <summary>
        /// Registering the same path again replaces the earlier manifest.
        /// </summary>
        public void AddStreamingAssetsManifest(string manifestPath, IAssetManifest assetManifest)
        {
            _streamingAssetManifests[manifestPath] = assetManifest;
        }

        public IPromise<IAssetManifest> GetAssetManifest(string path)
        {
            // Substitution happens before the cache lookup, so the cache key is the rendered path,
            // not the raw argument.
            path = ParseVariables(path);
            // An empty path fails immediately and is not cached.
            if (string.IsNullOrEmpty(path))
            {
                _logService.Info("CDNService: Manifest path cannot be null!");
                return Promise<IAssetManifest>.Failed(new Exception("CDNService: Manifest path cannot be null!"));
            }
            
            if (_cachedAssetManifestPromises.ContainsKey(path))
            {
                return _cachedAssetManifestPromises[path];
            }

            var manifestPromise = new Promise<IAssetManifest>();
            // Stored before the download starts, so calls that arrive while it is in flight get
            // this same promise.
            _cachedAssetManifestPromises[path] = manifestPromise;
            
            // If using versioned assets, fetch the versioned manifest
            Uri manifestUri;
            // With version "v12" and path "ui", the request goes to root +
            // "/v12/ui/manifest.json"; without a version it goes to root + "/ui/manifest.json".
            if (!string.IsNullOrEmpty(_version))
            {
                manifestUri = UriUtility.Combine(_cdnRoot, string.Format(_manifestFormatVersioned, _version, path));
            }
            else
            {
                manifestUri = UriUtility.Combine(_cdnRoot, string.Format(_manifestFormat, path));
            }
            
            var manifestRequest = new RemoteAssetRequest(manifestUri);

            // The path travels as an extra argument, so OnLoadAssetManifest can find and resolve
            // the cached promise for it.
            var assetPromise = _remoteAssetService.RequestText(manifestRequest)
                .Then<string>(OnLoadAssetManifest, path)
                .Catch(e =>
                {
                    // A missing manifest is logged as fatal, and other errors are only forwarded.
                    // In both cases the promise fails and its entry is dropped, so the next call
                    // retries.
                    if (e is MissingAssetException)
                    {
                        _logService.Fatal($"CDNService: Could not load asset manifest with path: {manifestUri}");
                        
                    }
                    manifestPromise.Fail(e);
                    _cachedAssetManifestPromises.Remove(path);
                });
            
            // Cancelling the returned manifest promise cancels the underlying text download.
            manifestPromise.CancelRequested += delegate(object sender, Promises.V1.Core.Events.PromiseCancelRequestedEventArgs args) { assetPromise.RequestCancel(); };
            
            return manifestPromise;
        }
        
        /// <summary>
        /// Completes the cached manifest promise for the path. On a JsonException it fails and
        /// removes the promise. On success it keeps the first manifest ever stored for the path and
        /// resolves with that stored instance, even if this download produced a newer one.
        /// </summary>
        private void OnLoadAssetManifest(string response, string path)
        {
            IAssetManifest manifest;
            try
            {
                manifest = GetAssetManifestFromContents(response);
            }
            catch (JsonException e)
            {
                _logService.Fatal("CDNService: AssetManifest Deserialization Exception", e);
                _cachedAssetManifestPromises[path].Fail(e);
                _cachedAssetManifestPromises.Remove(path);
                return;
            }
            
            var keysAndValues = manifest.Assets.Keys.ToArray();
           
            if (!_manifests.ContainsKey(path))
            {
                _manifests.Add(path, manifest);
            }
            
            _cachedAssetManifestPromises[path].Resolve(_manifests[path]);
        }

        /// <summary>
        /// Deserializes into the concrete AssetManifest type; a JsonException is left to propagate
        /// to the caller.
        /// </summary>
        public IAssetManifest GetAssetManifestFromContents(string contents)
        {
            return _jsonService.Deserialize<AssetManifest>(contents);
        }

        public IPromise<IAssetManifestResult> GetAssetManifestResult(string manifestPath, ICDNRequest cdnRequest)
        {
            // A fresh list is created for each top-level lookup and passed along into include
            // handling.
            return GetAssetManifestResultInternal(manifestPath, cdnRequest, new List<string>());
        }

        /// <summary>
        /// Wraps the shared manifest promise in a per-request promise. Cancel is forwarded only
        /// while the fetch chain is still pending, and any failure from the fetch or the
        /// preparation step fails this promise.
        /// </summary>
        private IPromise<IAssetManifestResult> GetAssetManifestResultInternal(string manifestPath, ICDNRequest cdnRequest, List<string> visitedManifests)
        {
            var promise = new Promise<IAssetManifestResult>();
            var manifestFetchPromise = GetAssetManifest(manifestPath)
                .Then(OnAssetManifestPrepareResult, cdnRequest, promise, visitedManifests)
                .Catch(promise.Fail);
            promise.CancelRequested += delegate(object sender, Promises.V1.Core.Events.PromiseCancelRequestedEventArgs args)
            {
                if (manifestFetchPromise.State == PromiseState.Pending)
                {
                    manifestFetchPromise.RequestCancel();
                }
            };

            return promise;
        }

        /// <summary>
        /// A null or empty path for the key counts as missing and leads to include handling, not to
        /// a result.
        /// </summary>
        public void OnAssetManifestPrepareResult(IAssetManifest assetManifest, ICDNRequest cdnRequest, IPromise<IAssetManifestResult> promise, List<string> visitedManifests)
        {
            if (!string.IsNullOrEmpty(assetManifest.GetPathForKey(cdnRequest.Key)))
            {
                var result = GenerateAssetManifestResult(cdnRequest, assetManifest);
                promise.Resolve(result);
            }
            else
            {
                OnAssetManifestMissingKey(assetManifest, cdnRequest, promise, visitedManifests);
            }
        }

        /// <summary>
        /// Request variables are applied before service variables. Once a key has been replaced it
        /// is gone, so request values win for any key both define. The versioned path is then
        /// derived from the fully substituted path.
        /// </summary>
        public IAssetManifestResult GenerateAssetManifestResult(ICDNRequest cdnRequest, IAssetManifest assetManifest)
        {
            var renderedPath = assetManifest.GetPathForKey(cdnRequest.Key);
            renderedPath = ParseVariables(renderedPath, cdnRequest.Variables);
            renderedPath = ParseVariables(renderedPath);
            var versionedPath = PrependCdnVersionToRenderedPath(assetManifest, renderedPath);
            return new AssetManifestResult()
            {
                AssetManifest = assetManifest,
                RenderedPath = renderedPath,
                VersionedRenderedPath = versionedPath
            };
        }

        public string PrependCdnVersionToRenderedPath(IAssetManifest assetManifest, string renderedPath)
        {
            // The path is referencing a raw file that should not be versioned.
            if (new Regex(_versionRegex).Match(renderedPath).Success)
            {
                return renderedPath;
            }
            
            // When no version is set, paths stay unversioned.
            if (string.IsNullOrEmpty(_version))
            {
                return renderedPath;
            }
            
            // Exactly one leading slash is removed, because the format string adds its own;
            // "/a.png" becomes "a.png" and then "/v12/a.png".
            renderedPath = renderedPath.StartsWith("/") ? renderedPath.Substring(1, renderedPath.Length - 1) : renderedPath;

            // A per-manifest override replaces the global version and is stripped of slashes the
            // same way. An override of "v5/" produces "/v5/a.png".
            if (assetManifest.HasVersionOverride())
            {
                var overrideVersion = assetManifest.VersionOverride.Contains("/") ? assetManifest.VersionOverride.Replace("/", string.Empty) : assetManifest.VersionOverride;
                return string.Format(_prependVersionFormat, overrideVersion, renderedPath);
            }
            return string.Format(_prependVersionFormat, _version, renderedPath);
        }
        
        /// <summary>
        /// When Include has at least one entry, the include entries are tried starting at index 0.
        /// Otherwise the request fails with ManifestValueMissingException.
        /// </summary>
        private void OnAssetManifestMissingKey(IAssetManifest assetManifest, ICDNRequest cdnRequest, IPromise<IAssetManifestResult> promise, List<string> visitedManifests)
        {
            if (assetManifest.Include != null && assetManifest.Include.Count() > 0)
            {
                OnAttemptIncludeForAssetManifestResult(assetManifest, cdnRequest, promise, 0, visitedManifests);
            }
            else
            {
                OnAssetManifestResultFailed(assetManifest, cdnRequest, promise);
            }
        }

        private void OnAssetManifestResultFailed(IAssetManifest assetManifest, ICDNRequest cdnRequest, IPromise<IAssetManifestResult> promise)
        {
            promise.Fail(new ManifestValueMissingException($"CdnServices: Manifest is missing a key for {cdnRequest.Key}!"));
        }

        /// <summary>
        /// Prefers the manifest's own cache key for the request key and falls back to the
        /// unversioned rendered path. Versions of one asset therefore share a key, and CacheBytes
        /// tells them apart by checksum.
        /// </summary>
        public string GetCacheKey(ICDNRequest request, IAssetManifestResult assetManifestResult)
        {
            var cacheKey = assetManifestResult.AssetManifest.GetCacheKey(request.Key);
            if (string.IsNullOrEmpty(cacheKey))
            {
                cacheKey = assetManifestResult.RenderedPath;
            }

            return cacheKey;
        }

        public IPromise<AssetBundle> GetAssetBundle(string manifestPath, string key)
        {
            return GetAssetBundle(_cdnRequestFactory.Create(manifestPath, key));
        }

        /// <summary>
        /// Bundle loading is left entirely to the strategy, which holds a reference back to this
        /// service.
        /// </summary>
        public IPromise<AssetBundle> GetAssetBundle(ICDNRequest request)
        {
            return _assetBundleStrategy.GetAssetBundle(request);
        }

        public IPromise<string> CacheBundle(ICDNRequest request)
        {
            return _assetBundleStrategy.CacheBundle(request);
        }

        public IPromise<AudioClip> GetAudioClip(string manifestPath, string key)
        {
            return GetAudioClip(_cdnRequestFactory.Create(manifestPath, key));
        }

        /// <summary>
        /// Caches the bytes, then loads the clip from the cache file's local URI. If the cache is
        /// full, it loads directly from the versioned CDN URL instead. Download progress and
        /// cancellation are forwarded between the caller's promise and the byte download.
        /// </summary>
        private void DownloadToAndLoadAudioClipFromCache(ICDNRequest request, IAssetManifestResult result, string cacheKey, IPromise<AudioClip> promise)
        {
            var bytesPromise = CacheBytes(request)
                .Then(cacheFile =>
                {
                    // The resolved value is ignored, and the entry is looked up again by cache key
                    // to get the current file path.
                    var clipCacheFile = _cacheService.GetCacheFile(cacheKey);
                    LoadAudioClipFromPath(new Uri(clipCacheFile.FilePath), promise);
                })
                .Catch(e =>
                {
                    if (e is CacheSizeLimitMetException)
                    {
                        _logService.Warn($"CdnServices: Cache Max Size Limit met when downloading manifestPath: {request.Path} key: {request.Key}. Skipping cache and Downloading into memory.");
                        LoadAudioClipFromPath(GetFullUri(result.VersionedRenderedPath), promise);
                    }
                    else
                    {
                        promise.Fail(e);
                    }
                });
            
            bytesPromise.Progress(progress => promise.SetProgress(progress));
            
            promise.CancelRequested += delegate(object sender, Promises.V1.Core.Events.PromiseCancelRequestedEventArgs args) { bytesPromise.RequestCancel(); };
        }

        public IPromise<Texture2D> GetTexture(string manifestPath, string key)
        {
            return GetTexture(_cdnRequestFactory.Create(manifestPath, key));
        }
        
        /// <summary>
        /// Deduplicates by "path/key", so "ui" plus "logo" shares the "ui/logo" entry. The entry is
        /// removed once the manifest step has dispatched a load, not when the texture arrives, so
        /// later calls start a fresh load.
        /// </summary>
        public IPromise<Texture2D> GetTexture(ICDNRequest request)
        {
            var manifestPath = request.Path;
            var cdnKey = request.Key;
            
            var promiseKey = manifestPath + "/" + cdnKey;
            if (_cachedTexturePromises.ContainsKey(promiseKey))
            {
                return _cachedTexturePromises[promiseKey];
            }
            
            IPromise<Texture2D> promise = new Promise<Texture2D>("CdnServices: GetTexture, manifestPath: " + request.Path + ", key: " + request.Key);
            _cachedTexturePromises[promiseKey] = promise;
            
            var manifestPromise = GetAssetManifestResult(manifestPath, request)
                .Then(result =>
                {
                    // There are three sources in priority order: a matching streaming-assets copy,
                    // the cache when the manifest has a CRC, and otherwise a direct CDN download.
                    if (ShouldLoadFromStreamingAssets(request, result))
                    {
                        var uri = new Uri(GetStreamingAssetsPathForRequest(request));
                        LoadTextureAtPath(uri, request, promise);
                    }
                    // Check if an crc for the asset exists
                    else if (result.AssetManifest.HasCrc(result.RenderedPath))
                    {
                        // Check cache to see if file exists
                        var checksum = result.AssetManifest.GetCrc(result.RenderedPath);
                        var cacheKey = GetCacheKey(request, result);
                        DownloadToAndLoadTextureFromCache(request, result, cacheKey, checksum, promise);
                    }
                    else
                    {
                        _logService.Warn($"CdnService: GetTexture, No crc in manifest for manifestPath: {request.Path}, key: {request.Key}");
                        LoadTextureAtPath(GetFullUri(result.VersionedRenderedPath), request, promise);    
                    }
                    
                    // The texture may still be loading at this point; only the deduplication entry
                    // is cleared.
                    RemoveCachedTexturePromise(promiseKey);
                })
                .Catch(e =>
                {
                    promise.Fail(e);
                    RemoveCachedTexturePromise(promiseKey);
                });
            
            // Cancelling cancels the manifest lookup and frees the key, so a new request can start
            // over.
            promise.CancelRequested += delegate(object sender, Promises.V1.Core.Events.PromiseCancelRequestedEventArgs args) { manifestPromise.RequestCancel(); RemoveCachedTexturePromise(promiseKey); };
            
            return promise;
        }
        
        private void RemoveCachedTexturePromise(string promiseKey)
        {
            if (_cachedTexturePromises.ContainsKey(promiseKey))
            {
                _cachedTexturePromises.Remove(promiseKey);
            }
        }

        /// <summary>
        /// Resolves the caller's promise with the downloaded texture. Cancellation is passed
        /// through unchanged, while other errors are logged and become InvalidAssetException. When
        /// loading from a cache file, a failure removes that cache entry, saves the cache, and
        /// drops the CacheBytes promise, so the next request downloads again.
        /// </summary>
        private IPromise<Texture2D> LoadTextureAtPath(Uri uri, ICDNRequest request, IPromise<Texture2D> promise, CacheFile cacheFile = null)
        {
            RemoteAssetRequest assetRequest = new RemoteAssetRequest(uri);
            var assetPromise = _remoteAssetService.RequestTexture(assetRequest)
                .Then(texture2D =>
                {
                    promise.Resolve(texture2D);
                });
            
            assetPromise.Progress(progress => promise.SetProgress(progress));
            assetPromise.Catch(exception =>
                {
                    if (exception is PromiseCanceledException)
                    {
                        promise.Fail(exception);
                    }
                    else
                    {
                        _logService.Fatal($"CdnServices: Caught AssetServices exception: {exception}. Unable to load texture specified uri: {uri} manifestPath: {request.Path} key: {request.Key}.");
                        promise.Fail(new InvalidAssetException(request));
                    }

                    if (cacheFile != null)
                    {
                        _cacheService.Remove(cacheFile);
                        _cacheService.Save();
                        RemoveCachedCacheBytesPromise(request);
                    }
                });
            
            // On cancel, a texture that has already been received is destroyed so it is not left
            // in memory.
            promise.CancelRequested += delegate(object sender, Promises.V1.Core.Events.PromiseCancelRequestedEventArgs args)
            {
                assetPromise.RequestCancel();
                if (assetPromise.Value != null)
                {
                    GameObject.Destroy(assetPromise.Value);
                }
            };
            
            return assetPromise;
        }

        /// <summary>
        /// Loads the texture from the cache entry after CacheBytes has finished. If the cache size
        /// limit is hit, it falls back to loading directly from the versioned CDN URL. Progress and
        /// cancel are forwarded in the same way as for audio.
        /// </summary>
        private void DownloadToAndLoadTextureFromCache(ICDNRequest request, IAssetManifestResult result, string cacheKey, string checksum, IPromise<Texture2D> promise)
        {
            // Download and save as cacheKey
            RemoteAssetRequest assetRequest = new RemoteAssetRequest(GetFullUri(result.VersionedRenderedPath));

            var assetPromise = CacheBytes(request)
                .Then(cacheFilePath =>
                {
                    // get updated cache file
                    var cacheFile = _cacheService.GetCacheFile(cacheKey);
                    // The cache file is passed along so a failed load can evict the entry.
                    LoadTextureAtPath(new Uri(cacheFile.FilePath), request, promise, cacheFile);
                })
                .Catch(e =>
                {
                    if (e is CacheSizeLimitMetException)
                    {
                        _logService.Warn($"CdnServices: Cache Max Size Limit met when downloading manifestPath: {request.Path} key: {request.Key}. Skipping cache and Downloading into memory.");
                        LoadTextureAtPath(GetFullUri(result.VersionedRenderedPath), request, promise);
                    }
                    else
                    {
                        promise.Fail(e);
                    }
                });
            
            assetPromise.Progress(progress => promise.SetProgress(progress));
            promise.CancelRequested += delegate(object sender, Promises.V1.Core.Events.PromiseCancelRequestedEventArgs args) { assetPromise.RequestCancel(); };
        }

        public IPromise<string> GetText(string manifestPath, string key)
        {
            return GetText(_cdnRequestFactory.Create(manifestPath, key));
        }
        
        public IPromise<Uri> GetUrl(string manifestPath, string key)
        {
            return GetUrl(_cdnRequestFactory.Create(manifestPath, key));
        }
        
        /// <summary>
        /// Combines the root from SetRoot with a relative path such as a VersionedRenderedPath.
        /// </summary>
        public Uri GetFullUri(string relativePath)
        {
            return UriUtility.Combine(_cdnRoot, relativePath);
        }
        
        public IPromise<byte[]> GetBytes(string manifestPath, string key)
        {
            return GetBytes(_cdnRequestFactory.Create(manifestPath, key));
        }
        
        public IPromise<string> CacheBytes(string manifestPath, string key)
        {
            return CacheBytes(_cdnRequestFactory.Create(manifestPath, key));
        }
        
        /// <summary>
        /// Resolves with the local file path of the cached asset. Concurrent and later calls for
        /// the same "path/key" get the same promise; this method removes it only on failure or
        /// cancel.
        /// </summary>
        public IPromise<string> CacheBytes(ICDNRequest request)
        {
            var manifestPath = request.Path;
            var cdnKey = request.Key;
            var requestPromiseKey = manifestPath + "/" + cdnKey;
            if (_cachedCacheBytesPromises.ContainsKey(requestPromiseKey))
            {
                return _cachedCacheBytesPromises[requestPromiseKey];
            }
            
            var promise = new Promise<string>("CdnServices: CacheBytes, manifestPath: " + request.Path + ", key: " + request.Key);
            _cachedCacheBytesPromises[requestPromiseKey] = promise;
            
            var manifestPromise = GetAssetManifestResult(manifestPath, request)
                .Then(result =>
                {
                    var checksum = result.AssetManifest.GetCrc(result.RenderedPath);
                    var cacheKey = GetCacheKey(request, result);
                    var remoteAssetRequest = new RemoteAssetRequest(GetFullUri(result.VersionedRenderedPath));
                    
                    // Determining cache strategy.
                    var cacheFile = _cacheService.GetCacheFileWithChecksum(cacheKey, checksum);
                    if (cacheFile != null)
                    {
                        _logService.Info($"CdnService: Found matching cache file. {result.AssetManifest.GetCacheKey(request.Key)} crc: {checksum}");
                        promise.Resolve(cacheFile.FilePath);
                        return;
                    }
                    
                    _logService.Info($"CdnService: No matching cachefile found. {result.AssetManifest.GetCacheKey(request.Key)} crc: {checksum}");
                    
                    // Get the asset size to pre-empt our download.
                    if (result.AssetManifest.HasAssetSize(result.RenderedPath))
                    {
                        var size = result.AssetManifest.GetAssetSize(result.RenderedPath);
                        _logService.Info($"CdnService: AssetSize for manifestPath: {request.Path}, key: {request.Key} from manifest size: {size}");
                        DownloadBytesToCache(request, result, cacheKey, checksum, size, promise, GetFullUri(result.VersionedRenderedPath));
                        return;
                    }
                    
                    var fileSizePromise = _remoteAssetService.RequestFileSize(remoteAssetRequest);
                    // This cancel hook is attached only on the path that queries the size
                    // remotely.
                    promise.CancelRequested += delegate(object sender, Promises.V1.Core.Events.PromiseCancelRequestedEventArgs args) { fileSizePromise.RequestCancel(); };
                    fileSizePromise.Then(size =>
                    {
                        _logService.Info($"CdnService: AssetSize fetched from HEAD request for manifestPaht: {request.Path} key: {cdnKey} size: {size}");
                        var assetUri = GetFullUri(result.VersionedRenderedPath);
                        DownloadBytesToCache(request, result, cacheKey, checksum, size, promise, assetUri);
                    }).Catch(exception =>
                    {
                        _logService.Fatal(exception.Message);
                        promise.Fail(exception);
                        RemoveCachedCacheBytesPromise(request);
                    });
                })
                .Catch(e =>
                {
                    promise.Fail(e);
                    RemoveCachedCacheBytesPromise(request);
                });

            promise.CancelRequested += delegate(object sender, Promises.V1.Core.Events.PromiseCancelRequestedEventArgs args)
            {
                manifestPromise.RequestCancel();
                RemoveCachedCacheBytesPromise(request);
            };
            
            return promise;
        }
        
        /// <summary>
        /// Must build the key exactly as CacheBytes does, or the entry would never be removed.
        /// </summary>
        private void RemoveCachedCacheBytesPromise(ICDNRequest request)
        {
            var requestPromiseKey = request.Path + "/" + request.Key;
            _cachedCacheBytesPromises.Remove(requestPromiseKey);
        }
        
        /// <summary>
        /// The keys are the variable-substituted paths used by GetAssetManifest, so pass the path
        /// in that form. Both the parsed manifest and its promise are dropped, so the next call
        /// downloads again.
        /// </summary>
        public void UnloadManifest(string manifestPath)
        {
            _manifests.Remove(manifestPath);
            _cachedAssetManifestPromises.Remove(manifestPath);
        }

        /// <summary>
        /// The promise returned by the async variant is discarded, so completion and failure go
        /// unobserved.
        /// </summary>
        public void UnloadBundle(string manifestPath, string key)
        {
            UnloadBundleAsnyc(manifestPath, key);
        }

        public void UnloadBundlePreserve(string manifestPath, string key)
        {
            UnloadBundlePreserveAsync(manifestPath, key);
        }

        public void UnloadAllBundles()
        {
            _assetBundleStrategy.UnloadAllBundles();
        }

        /// <summary>
        /// Builds a request through the factory and lets the strategy unload the bundle.
        /// </summary>
        public IPromise UnloadBundleAsnyc(string manifestPath, string key)
        {
            return _assetBundleStrategy.UnloadBundle(_cdnRequestFactory.Create(manifestPath, key));
        }

        /// <summary>
        /// Builds a request through the factory and hands it to the strategy's preserving unload.
        /// </summary>
        public IPromise UnloadBundlePreserveAsync(string manifestPath, string key)
        {
            return _assetBundleStrategy.UnloadBundlePreserve(_cdnRequestFactory.Create(manifestPath, key));
        }

        public IPromise UnloadAllBundlesAsync()
        {
            return _assetBundleStrategy.UnloadAllBundles();
        }

        /// <summary>
        /// Clears every parsed manifest and every cached manifest promise; promises already handed
        /// out keep the values they had.
        /// </summary>
        public void UnloadAllManifests()
        {
            _manifests.Clear();
            _cachedAssetManifestPromises.Clear();
        }
    }
}
