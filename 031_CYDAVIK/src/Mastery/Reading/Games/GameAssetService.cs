/*
 * Loads asset bundles and other CDN resources for the game that is currently active, building each
 * CDN request from that game's manifest path. Bundle loads are cached per asset key, so repeated
 * requests share one promise until it is unloaded or fails. Unloading cancels a load that is still
 * pending, or asks the CDN service to unload a settled bundle. CacheBytes and GetUrl go straight
 * to the CDN service with no caching.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.CDNServices.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Manifests;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Games
{
    public class GameAssetService : IGameAssetService
    {
        [Inject] private ICDNService _cdnService;
        [Inject] private ICDNRequestFactory _cdnRequestFactory;
        [Inject] private IActiveGameResolver _activeGameResolver;
        [Inject] private IManifestPathResolver _manifestPathResolver;

        /// <summary>
        /// Maps each asset key to its shared load promise. It is created on the first
        /// GetAssetBundle call, so while it is null the unload methods return at once.
        /// </summary>
        private Dictionary<string, IPromise<AssetBundle>> _bundlePromises;

        public void UnloadAllBundles()
        {
            if (_bundlePromises == null)
                return;

            // The manifest path is resolved once and used for every key. The loop walks a snapshot
            // of the entries, and the cache is cleared after it.
            var manifestPath = GetManifestPath();

            //unload the loaded bundles
            foreach (var kvp in new List<KeyValuePair<string, IPromise<AssetBundle>>>(_bundlePromises))
            {
                if (kvp.Value.State == PromiseState.Pending)
                {
                    kvp.Value.RequestCancel();
                }
                else
                {
                    _cdnService.UnloadBundle(manifestPath, kvp.Key);
                }
            }

            _bundlePromises.Clear();
        }

        public void UnloadBundle(string assetKey)
        {
            if (assetKey == null || _bundlePromises == null || !_bundlePromises.ContainsKey(assetKey))
                return;

            var bundlePromise = _bundlePromises[assetKey];
            // The entry is removed before cancelling, so any failure callback from the cancel
            // finds no matching entry and leaves the map alone.
            _bundlePromises.Remove(assetKey);

            if (bundlePromise.State == PromiseState.Pending)
            {
                bundlePromise.RequestCancel();
            }
            else
            {
                _cdnService.UnloadBundle(GetManifestPath(), assetKey);
            }
        }

        /// <summary>
        /// Return a promise that resolves with the asset bundle.
        /// NOTE: If the promise fails with an error, or if the promise is canceled, you should manually call on IGameAssetService.UnloadBundle(..) yourself
        /// in case you need to requeue the same bundle in the near future.
        /// </summary>
        public IPromise<AssetBundle> GetAssetBundle(string assetKey)
        {
            if (assetKey == null)
                return Promise<AssetBundle>.Failed(new ArgumentNullException(nameof(assetKey)));

            _bundlePromises ??= new Dictionary<string, IPromise<AssetBundle>>();

            //if cached return the promise
            if (_bundlePromises.ContainsKey(assetKey))
                return _bundlePromises[assetKey];

            var p = _cdnService.GetAssetBundle(GetCdnRequest(assetKey));
            // If the load fails, its cache entry is dropped so that a later call starts a fresh
            // load.
            p.Catch(exception => OnAssetBundleGetFailed(exception, assetKey, p));
            _bundlePromises.Add(assetKey, p);

            return p;
        }

        /// <summary>
        /// The identity check stops a stale failure from removing a newer load. For example, if key
        /// "a" is unloaded and requested again, the map holds the second promise, and the first
        /// promise's failure must not remove it.
        /// </summary>
        private void OnAssetBundleGetFailed(Exception exception, string assetKey, IPromise<AssetBundle> promise)
        {
            //if the key is still linked to this promise, then the load has failed, and we should remove it
            if (_bundlePromises != null && _bundlePromises.ContainsKey(assetKey) && _bundlePromises[assetKey] == promise)
            {
                _bundlePromises.Remove(assetKey);
            }
        }

        public IPromise<string> CacheBytes(string assetKey)
        {
            if (assetKey == null)
                return Promise<string>.Failed(new ArgumentNullException(nameof(assetKey)));

            return _cdnService.CacheBytes(GetCdnRequest(assetKey));
        }

        public IPromise<Uri> GetUrl(string assetKey)
        {
            if (assetKey == null)
                return Promise<Uri>.Failed(new ArgumentNullException(nameof(assetKey)));

            return _cdnService.GetUrl(GetCdnRequest(assetKey));
        }
        
        private ICDNRequest GetCdnRequest(string assetKey)
        {
            return _cdnRequestFactory.Create(GetManifestPath(), assetKey);
        }

        /// <summary>
        /// The path is rebuilt from the active game's activity type and id on each call, so it
        /// follows whichever game is active at that moment.
        /// </summary>
        private string GetManifestPath()
        {
            return _manifestPathResolver.GetActivityManifestPath(_activeGameResolver.Game.GameInfo.ActivityType,
                _activeGameResolver.Game.GameInfo.GameActivityId.ToString());
        }
    }
}
