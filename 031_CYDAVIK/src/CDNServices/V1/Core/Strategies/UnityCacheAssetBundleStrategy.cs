/*
 * Loads asset bundles through Unity's download cache and keeps one promise per manifest path and
 * key, so repeated requests share one download. GetAssetBundle fetches the asset manifest from the
 * CDN service and picks a StreamingAssets path or a CDN URI. It takes the CRC from the manifest or
 * from a .json file beside the bundle, then runs a coroutine that downloads or loads the cached
 * copy and resolves the shared promise. The _cachedBundlePromises dictionary is the shared state:
 * failures and unloads remove entries, and the coroutine re-reads it so that a removed or replaced
 * entry is not resolved. CdnService has to be assigned before GetAssetBundle or CacheBundle runs.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.AssetServices.V1.Core;
using CYDAVIK.AssetServices.V1.Exceptions;
using CYDAVIK.AssetServices.V1.Interfaces;
using CYDAVIK.CDNServices.V1.Exceptions;
using CYDAVIK.CDNServices.V1.Interfaces;
using CYDAVIK.CDNServices.V1.Payloads;
using CYDAVIK.CoroutineServices.V1.Core;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.JsonServices.Newtonsoft.Json.V1.Core;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Exceptions;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using UnityEngine.Networking;

namespace CYDAVIK.CDNServices.V1.Core.Strategies
{
  public class UnityCacheAssetBundleStrategy : IAssetBundleStrategy
  {
    private const string _assetBundleFetchFailedErrorFormat = @"Fetching asset bundle failed at {0}";

    private ICDNService _cdnService;
    /// <summary>
    /// Assigned through this property rather than the constructor, so it stays null until set, and
    /// every manifest lookup dereferences it.
    /// </summary>
    public ICDNService CdnService
    {
      get{ return _cdnService; }
      set{ _cdnService = value; }
    }
    private readonly IRemoteAssetService _remoteAssetService;
    private readonly IJsonService _jsonService;
    private readonly ILogService _logger;
    private readonly ICoroutineService _coroutineService;

    /// <summary>
    /// Keyed by GetPromiseKey. Holds both pending and resolved promises; the entry is what later
    /// requests and unloads use to find the loaded bundle.
    /// </summary>
    private readonly Dictionary<string, IPromise<AssetBundle>> _cachedBundlePromises =
      new Dictionary<string, IPromise<AssetBundle>>();

    public UnityCacheAssetBundleStrategy(
      IRemoteAssetService remoteAssetService,
      IJsonService jsonService,
      ILogService logger,
      ICoroutineService coroutineService)
    {
      _remoteAssetService = remoteAssetService;
      _jsonService = jsonService;
      _logger = logger;
      _coroutineService = coroutineService;
    }

    /// <summary>
    /// Joins path and key with a slash, so path "a" with key "b/c" and path "a/b" with key "c" both
    /// give "a/b/c" and share one entry.
    /// </summary>
    private string GetPromiseKey(ICDNRequest request)
    {
      return request.Path + "/" + request.Key;
    }

    /// <summary>
    /// Used only by CacheBundle. It sends the same cached request as DownloadOrLoadFromCache but
    /// never reads the content, so the bundle ends up in Unity's cache without being loaded, and
    /// the promise resolves with no value.
    /// </summary>
    private IEnumerator<float> DownloadBundleToCache(string cacheKey, string fullBundlePath, string crc, IPromise promise)
    {
      var bundleName = GetBundleName(fullBundlePath);
      var bundleVersionHash = ComputeBundleVersionHash(crc);
      var cachedBundle = new CachedAssetBundle(cacheKey, bundleVersionHash);

      // Removes copies stored under this cache key with any other version hash, so only the
      // version for the current CRC stays on disk.
      Caching.ClearOtherCachedVersions(cacheKey, bundleVersionHash);

      var webRequest = UnityWebRequestAssetBundle.GetAssetBundle(fullBundlePath, cachedBundle, Convert.ToUInt32(crc));
      var asyncOperation = webRequest.SendWebRequest();
      bool isCancelled = false;
      // This only aborts while the promise is still pending. The loop below, or the check after it
      // once the aborted request is done, sees the flag and fails the promise as cancelled.
      promise.CancelRequested += (sender, args) =>
      {
        if( promise.State == PromiseState.Pending )
        {
          isCancelled = true;
          webRequest.Abort();
        }
      };
      // Yields once per frame while the request runs, passing Unity's 0 to 1 progress to the
      // promise.
      while (!asyncOperation.isDone)
      {
        if( isCancelled )
        {
          promise.Fail(new PromiseCanceledException());
          yield break;
        }
        promise.SetProgress(asyncOperation.progress);
        yield return 0.0f;
      }
      if( isCancelled )
      {
        promise.Fail(new PromiseCanceledException());
        yield break;
      }

      // Your download is done! Unword the pun in this function's title!
      if (webRequest.error != null)
      {
        // Any request error is reported as a missing asset at the bundle URI.
        promise.Fail(new MissingAssetException(new System.Uri(fullBundlePath)));
      }
      else
      {
        promise.Resolve();
      }
    }

    /// <summary>
    /// Returns the registered promise for this path and key whether it is pending or resolved. A
    /// failed load removes its entry, so the next call starts over.
    /// </summary>
    public IPromise<AssetBundle> GetAssetBundle(ICDNRequest request)
    {
      var path = request.Path;
      var key = request.Key;
      var promiseKey = GetPromiseKey(request);
      
      IPromise<AssetBundle> resultPromise;
      if (_cachedBundlePromises.ContainsKey(promiseKey))
      {
        resultPromise = _cachedBundlePromises[promiseKey];
      }
      else
      {
        resultPromise =
          new Promise<AssetBundle>("CdnServices: GetAssetBundle, manifestPath: " +
                                   request.Path + ", key: " + request.Key);
        // Registered before any asynchronous work starts, so a call made while the manifest is
        // loading gets this same promise.
        _cachedBundlePromises.Add(promiseKey, resultPromise);
        
        var manifestPromise = _cdnService.GetAssetManifestResult(path, request)
          .Then(result =>
          {
            // The StreamingAssets branch calls GetStreamingAssetsManifest without using its
            // result, then loads from the local path. The other branch uses the CDN URI of the
            // versioned path.
            if (_cdnService.ShouldLoadFromStreamingAssets(request, result))
            {
              _cdnService.GetStreamingAssetsManifest(request);
              var bundleFullPath = _cdnService.GetStreamingAssetsPathForRequest(request);
              _logger.Info("UnityCacheBundleStrategy: Loading bundle from StreamingAssets: " + bundleFullPath);
              
              GetBundleCrcAndFetchBundle(request, result, key, promiseKey, resultPromise, bundleFullPath);
            }
            else
            {
              var bundleFullPath = _cdnService.GetFullUri(result.VersionedRenderedPath).ToString();
              GetBundleCrcAndFetchBundle(request, result, key, promiseKey, resultPromise, bundleFullPath);
            }
          })
          .Catch(exception => { OnGetAssetManifestFailed(exception, promiseKey); });
      
        // Cancelling the shared promise cancels the manifest fetch. The cancellation then arrives
        // at OnGetAssetManifestFailed, which fails and removes the entry without a fatal log.
        resultPromise.CancelRequested += (sender, args) => { manifestPromise.RequestCancel(); };
      }
      
      return resultPromise;
    }

    /// <summary>
    /// Reads the CRC from the manifest under the rendered path. Only when it is missing does this
    /// fetch a bundle info JSON file first.
    /// </summary>
    private void GetBundleCrcAndFetchBundle(
      ICDNRequest request, 
      IAssetManifestResult result, 
      string key, 
      string promiseKey, 
      IPromise<AssetBundle> resultPromise,
      string fullBundlePath)
    {
      var cacheKey = _cdnService.GetCacheKey(request, result);
      var crcStr = result.AssetManifest.GetCrc(result.RenderedPath);
      if (string.IsNullOrEmpty(crcStr))
      {
        // Every ".bundle" in the path is replaced, so "x/ui.bundle" is fetched as "x/ui.json".
        var bundleInfoRequest = new RemoteAssetRequest(new System.Uri(fullBundlePath.Replace(".bundle", ".json")));
        IPromise<string> bundleInfoPromise = _remoteAssetService.RequestText(bundleInfoRequest).Then<string, string, string>(
          OnBundleInfoLoaded, 
          fullBundlePath, 
          cacheKey,
          promiseKey).Catch(e =>
          {
            // A missing JSON file logs a warning and still downloads with CRC "0". Cancellation
            // while the promise is pending fails it and stops. Any other error falls through to
            // the same CRC "0" download.
            if (e is MissingAssetException)
            {
              _logger.Warn("CDNServices.UnityCacheBundleStrategy: No crc detected in manifest for: manifestPath: " +
                           request.Path + " key: " + request.Key +
                           ". Skipping cache and Downloading into memory.");
            }
            else if (e is PromiseCanceledException && resultPromise.State == PromiseState.Pending)
            {
              resultPromise.Fail(new PromiseCanceledException());
              return;
            }
            
            _coroutineService.RunCoroutine(DownloadOrLoadFromCache(cacheKey, fullBundlePath, "0", promiseKey));
          });

        // Cancelling the shared promise also cancels the JSON fetch.
        resultPromise.CancelRequested += (sender, args) => { bundleInfoPromise.RequestCancel(); };
      }
      else
      {
        OnBundleCrcLoaded(cacheKey, crcStr, fullBundlePath, promiseKey);
      }
    }

    /// <summary>
    /// Only the payload's Crc is used; the name and permanence flag are ignored here.
    /// </summary>
    private void OnBundleInfoLoaded(string bundleJson, string bundleFullPath, string cacheKey, string promiseKey)
    {
      var bundleInfoPayload = _jsonService.Deserialize<AssetBundleInfoPayload>(bundleJson);
      OnBundleCrcLoaded(cacheKey, bundleInfoPayload.Crc, bundleFullPath, promiseKey);
    }

    /// <summary>
    /// The promise is read from the dictionary by key. If an unload removed the entry before this
    /// coroutine ran, no request is sent.
    /// </summary>
    private IEnumerator<float> DownloadOrLoadFromCache(string cacheKey, string bundleFullPath, string crc, string promiseKey)
    {
      var bundleName = GetBundleName(bundleFullPath);
      var bundleVersionHash = ComputeBundleVersionHash(crc);
      var cachedBundle = new CachedAssetBundle(cacheKey, bundleVersionHash);

      Caching.ClearOtherCachedVersions(cacheKey, bundleVersionHash);
      
      IPromise<AssetBundle> promise;
      if (!_cachedBundlePromises.TryGetValue(promiseKey, out promise))
      {
        yield break;
      }

      _logger?.InfoFormat("CdnService: Asset Bundle Request <color=olive>{0}</color>", bundleFullPath);
      var webRequest = UnityWebRequestAssetBundle.GetAssetBundle(bundleFullPath, cachedBundle, Convert.ToUInt32(crc));
      var asyncOperation = webRequest.SendWebRequest();
      
      bool isCancelled = false;
      // Aborts only while the promise is pending. The loop below, or the check after it, turns the
      // flag into a cancellation failure.
      promise.CancelRequested += (sender, args) =>
      {
        if( promise.State == PromiseState.Pending )
        {
          _logger?.InfoFormat("CdnService: Canceled Asset Bundle Request <color=olive>{0}</color>", bundleFullPath);
          isCancelled = true;
          webRequest.Abort();
        }
      };
      while (!asyncOperation.isDone)
      {
        if( isCancelled )
        {
          promise.Fail(new PromiseCanceledException());
          yield break;
        }
        promise.SetProgress(asyncOperation.progress);
        yield return 0.0f;
      }

      IPromise<AssetBundle> currentPromise;
      // The check compares by reference. After UnloadBundle and a new GetAssetBundle for the same
      // path and key, the dictionary holds a different promise, so this run fails its own promise
      // and leaves the new one to its own coroutine.
      if (!_cachedBundlePromises.TryGetValue(promiseKey, out currentPromise) || currentPromise != promise)
      {
        // The entry was unloaded or replaced while the download ran, so the bundle is not kept.
        if (webRequest.error == null)
        {
          var staleBundle = DownloadHandlerAssetBundle.GetContent(webRequest);
          if (staleBundle != null)
          {
            staleBundle.Unload(true);
          }
        }
        promise.Fail(new PromiseCanceledException());
        yield break;
      }
      if( isCancelled )
      {
        // Goes through OnFetchBundleFailed so the entry is removed and a later request downloads
        // again.
        OnFetchBundleFailed(new PromiseCanceledException(), promiseKey);
        yield break;
      }

      // Your download is done! Unword the pun in this function's title!
      if (webRequest.error != null)
      {
        _logger?.FatalFormat(_assetBundleFetchFailedErrorFormat,  bundleFullPath);
        OnFetchBundleFailed(new MissingAssetException(new System.Uri(bundleFullPath)), promiseKey);
      }
      else
      {
        // A request without an error can still give no bundle; that case fails with
        // InvalidBundleException.
        var bundle = DownloadHandlerAssetBundle.GetContent(webRequest);
        if (bundle != null)
        {
          _logger?.InfoFormat("CdnService: Asset Bundle Response <color=olive>{0}</color>", bundleFullPath);
          OnResolveBundle(bundle, promiseKey);
        }
        else
        {
          _logger?.FatalFormat(_assetBundleFetchFailedErrorFormat,  bundleFullPath);
          OnFetchBundleFailed(new InvalidBundleException(new System.Uri(bundleFullPath)), promiseKey);
        }
      }
    }

    private void OnBundleCrcLoaded(string cacheKey, string bundleCrc, string bundleFullPath, string promiseKey)
    {
      _coroutineService.RunCoroutine(DownloadOrLoadFromCache(cacheKey, bundleFullPath, bundleCrc, promiseKey));
    }

    private void OnResolveBundle(AssetBundle bundle, string promiseKey)
    {
      // Indexes directly, because the dictionary check above ran with no yield since, so the entry
      // is still present.
      _cachedBundlePromises[promiseKey].Resolve(bundle);
    }

    private void OnFetchBundleFailed(System.Exception exception, string promiseKey)
    {
      // Fails first and then removes the entry, so callers holding the promise see the error and
      // the next GetAssetBundle retries.
      _cachedBundlePromises[promiseKey].Fail(exception);
      _cachedBundlePromises.Remove(promiseKey);
    }

    private string GetBundleName(string bundlePath)
    {
      return System.IO.Path.GetFileName(bundlePath);
    }

    /// <summary>
    /// The CRC string becomes the first part of the version hash. For example, "305419896" gives
    /// Hash128(305419896, 0, 0, 0). A non-numeric string throws from Convert.ToUInt32.
    /// </summary>
    private Hash128 ComputeBundleVersionHash(string crc)
    {
      return new Hash128(Convert.ToUInt32(crc), 0, 0, 0);
    }

    private void OnGetAssetManifestFailed(Exception exception, string promiseKey)
    {
      // Cancellations are not logged as fatal, but they still fail and remove the entry.
      if (exception is PromiseCanceledException == false)
      {
        _logger.Fatal("Get asset manifest failed to load with promiseKey: " + promiseKey + " and exception:", exception);
      }
      _cachedBundlePromises[promiseKey].Fail(exception);
      _cachedBundlePromises.Remove(promiseKey);
    }

    public IPromise UnloadBundle(ICDNRequest request)
    {
      // Unloads the bundle together with every object loaded from it.
      return OnUnloadBundle(GetPromiseKey(request), false);
    }

    public IPromise UnloadBundlePreserve(ICDNRequest request)
    {
      // Unloads the bundle but leaves objects already loaded from it alive.
      return OnUnloadBundle(GetPromiseKey(request), true);
    }

    /// <summary>
    /// An unknown key does nothing. The entry is removed even when no bundle has loaded yet, and a
    /// download still running sees the missing entry and discards its bundle. Always returns an
    /// already resolved promise.
    /// </summary>
    private IPromise OnUnloadBundle(string promiseKey, bool preserveLoadedAssets)
    {
      if (_cachedBundlePromises.ContainsKey(promiseKey))
      {
        if (_cachedBundlePromises[promiseKey].Value != null)
        {
          _cachedBundlePromises[promiseKey].Value.Unload(!preserveLoadedAssets);  
        }

        _cachedBundlePromises.Remove(promiseKey);
      }

      return Promise.Resolved();
    }

    /// <summary>
    /// Downloads the bundle into Unity's cache without loading it, and resolves with its cache key.
    /// </summary>
    public IPromise<string> CacheBundle(ICDNRequest request)
    {
      var resultPromise = new Promise<string>();
      var manifestPromise = _cdnService.GetAssetManifestResult(request.Path, request)
        .Then(result =>
        {
          var cacheKey = _cdnService.GetCacheKey(request, result);
          // A missing CRC becomes "0" directly. Unlike GetAssetBundle, there is no JSON lookup,
          // and no entry is added to the dictionary.
          var crc = result.AssetManifest.GetCrc(result.RenderedPath) ?? "0";
          var downloadPromise = new Promise();
          downloadPromise.Then(() => resultPromise.Resolve(cacheKey)).Catch(resultPromise.Fail);
          // Cancelling the result also cancels the download coroutine through its own promise.
          resultPromise.CancelRequested += (sender, args) => { downloadPromise.RequestCancel(); };
          _coroutineService.RunCoroutine(DownloadBundleToCache(cacheKey, _cdnService.GetFullUri(result.VersionedRenderedPath).ToString(), crc, downloadPromise));
        })
        .Catch(resultPromise.Fail);
      resultPromise.CancelRequested += (sender, args) => { manifestPromise.RequestCancel(); };
      return resultPromise;
    }

    /// <summary>
    /// Unloads every bundle this strategy has loaded, with their assets, and forgets them.
    /// </summary>
    public IPromise UnloadAllBundles()
    {
      // Iterates over a copy of the keys, because OnUnloadBundle removes entries and changing a
      // dictionary while enumerating it throws.
      foreach (var promiseKey in new List<string>(_cachedBundlePromises.Keys))
      {
        OnUnloadBundle(promiseKey, false);
      }

      return Promise.Resolved();
    }
  }
}
