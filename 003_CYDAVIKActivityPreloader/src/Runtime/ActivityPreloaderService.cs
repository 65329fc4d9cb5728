/*
 * Keeps an ordered queue of activity CIDs and downloads their remote Addressables content ahead of
 * use, one activity at a time. Queuing a CID moves it to the front or appends it, then starts a
 * single background loop unless one is already pending. That loop takes the head of the queue,
 * fetches the activity's start payload from the remote loader, and for template games loads their
 * content catalogs, sizes and downloads all their dependencies, then unregisters the catalogs. A
 * failure is logged and that CID is dropped. Stop cancels the shared token source, which ends the
 * loop before its next activity; the queue itself is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CYDAVIK.ActivityRemoteLoader.Loader;
using CYDAVIK.ActivityRemoteLoader.Loader.Data;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace CYDAVIK.ActivityPreloader.Runtime
{
    internal class ActivityPreloaderService : IActivityPreloaderService
    {
        /// <summary>
        /// Pending while the preload loop runs; Run checks this so only one loop works through the
        /// queue at a time.
        /// </summary>
        private UniTask _preloadingTask;
        private CancellationTokenSource _cancellationToken = new CancellationTokenSource();
        private IActivityRemoteLoaderService _activityRemoteLoaderService;
        /// <summary>
        /// The head is the next CID to preload, and an entry stays in the list until its preload
        /// attempt finishes.
        /// </summary>
        private readonly List<string> _queuedActivityCids = new List<string>();

        private ActivityPreloaderService(IActivityRemoteLoaderService activityRemoteLoaderService)
        {
            _activityRemoteLoaderService = activityRemoteLoaderService;
        }

        private void Run()
        {
            // A running loop rereads the list on every pass, so newly queued CIDs are picked up
            // without starting a second loop.
            if (_preloadingTask.Status == UniTaskStatus.Pending)
                return;

            _cancellationToken = new CancellationTokenSource();
            _preloadingTask = PreloadQueuedActivities();
        }

        public void Stop()
        {
            _cancellationToken.Cancel();
        }

        /// <summary>
        /// Example: with queue [A, B], queuing B prioritized gives [B, A]; queuing C unprioritized
        /// then gives [B, A, C], and queuing A unprioritized leaves the list unchanged.
        /// </summary>
        public void QueueActivityForPreloading(string cid, bool prioritize = true)
        {
            if (prioritize)
            {
                if (_queuedActivityCids.Contains(cid))
                    _queuedActivityCids.Remove(cid);

                _queuedActivityCids.Insert(0, cid);
            }
            else if (!_queuedActivityCids.Contains(cid))
            {
                _queuedActivityCids.Add(cid);
            }

            Run();
        }

        private async UniTask PreloadQueuedActivities()
        {
            var cid = string.Empty;
            // Cancellation is checked before each activity; the list is not cleared, so stopped
            // entries remain for the next Run.
            while (_queuedActivityCids.Count > 0 && !_cancellationToken.Token.IsCancellationRequested)
            {
                try
                {
                    cid = _queuedActivityCids[0];
                    var startActivityPayload = await GetStartActivityPayload(cid);

                    if (startActivityPayload.IsLegacyGame)
                    {
                        await PreloadLegacyGameAssets(cid, startActivityPayload);
                    }
                    else
                    {
                        await PreloadTemplateGameAssets(startActivityPayload);
                    }
                }
                catch (Exception e)
                {
                    // Errors are only logged here, so one bad activity does not halt the rest of
                    // the queue.
                    Debug.LogError($"Activity Preloader Failed for CID {cid}:\n{e.Message}");
                }

                // Removed by value rather than by index, because prioritized CIDs may have been
                // inserted at the front during the awaits above.
                if (_queuedActivityCids.Contains(cid))
                    _queuedActivityCids.Remove(cid);
            }
        }

        /// <summary>
        /// Wraps any remote loader error so the logged message names the start activity call as the
        /// failing step.
        /// </summary>
        private async UniTask<StartActivityPayload> GetStartActivityPayload(string cid)
        {
            try
            {
                return await _activityRemoteLoaderService.GetStartActivityPayload(cid);
            }
            catch (Exception e)
            {
                throw new StartActivityCallFailedException(e.Message);
            }
        }

        private async UniTask PreloadTemplateGameAssets(StartActivityPayload startActivityPayload)
        {
            // Reads catalog_urls from the payload's ActivityInfo; missing settings or a missing
            // URL list end this activity with an exception.
            var activitySettings = startActivityPayload.ActivityInfo.ToObject<ActivitySettings>();
            if (activitySettings == null) throw new MissingActivitySettingsException();
            if (activitySettings.CatalogUrls == null) throw new MissingCatalogUrlsException();

            // Loaded catalogs are tracked so that both the success path and the failure path can
            // unregister them.
            var locationMaps = new List<ResourceLocationMap>();
            var resLocations = new List<IResourceLocation>();

            try
            {
                foreach (var catalogURL in activitySettings.CatalogUrls)
                {
                    // Relative catalog paths are joined to the remote base URL, as the remote loader does.
                    var url = catalogURL.StartsWith("http") ? catalogURL : System.IO.Path.Combine(ActivityRemoteLoaderService.RemoteBaseUrl, catalogURL);
                    // Loading a catalog registers it with Addressables as a resource locator,
                    // which is why each map is removed afterwards.
                    var locationMap = await Addressables.LoadContentCatalogAsync(url)
                        .ToUniTask(cancellationToken: _cancellationToken.Token);

                    // Locations from every catalog are gathered into one list, so sizing and
                    // downloading run once for the whole activity.
                    if (locationMap is ResourceLocationMap map)
                    {
                        locationMaps.Add(map);
                        foreach (var locations in map.Locations.Values)
                            resLocations.AddRange(locations);
                    }
                    else throw new CatalogLoadFailedException(catalogURL);

                    _cancellationToken.Token.ThrowIfCancellationRequested();
                }

                var downloadSize = await Addressables.GetDownloadSizeAsync(resLocations);
                _cancellationToken.Token.ThrowIfCancellationRequested();

                // A size of zero means everything is already cached, so the download is skipped.
                if (downloadSize > 0f)
                    await Addressables.DownloadDependenciesAsync(resLocations, autoReleaseHandle: true);

                // Only the catalog registrations are undone here; the downloaded content itself is
                // not released.
                foreach (var map in locationMaps)
                    Addressables.RemoveResourceLocator(map);
                locationMaps.Clear();
            }
            catch (Exception e)
            {
                // Unregisters the catalogs loaded before the failure, then rethrows so the queue
                // loop logs the error.
                foreach (var map in locationMaps)
                    Addressables.RemoveResourceLocator(map);
                locationMaps.Clear();
                throw e;
            }
        }

        /// <summary>
        /// These private exceptions only shape the message the queue loop logs; none is caught by
        /// type.
        /// </summary>
        private class MissingActivitySettingsException : Exception
        {
            public MissingActivitySettingsException() : base("Missing Activity Settings from StartActivityPayload")
            {
            }
        }

        private class MissingCatalogUrlsException : Exception
        {
            public MissingCatalogUrlsException() : base("Missing CatalogURLs from Activity Settings")
            {
            }
        }

        private class StartActivityCallFailedException : Exception
        {
            public StartActivityCallFailedException(string message) : base($"Start Activity Call Failed: {message}")
            {
            }
        }

        private class CatalogLoadFailedException : Exception
        {
            public CatalogLoadFailedException(string catalogURL) : base($"Failed to load catalog at URL {catalogURL}")
            {
            }
        }

        /// <summary>
        /// Legacy activities are only logged as unsupported; the loop still treats them as finished
        /// and removes them.
        /// </summary>
        private async UniTask PreloadLegacyGameAssets(string cid, StartActivityPayload startActivityPayload)
        {
            Debug.LogWarning($"Preloader: Preloading assets for legacy activity {cid} not yet supported");
        }
    }
}
