using System;
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Slider = UnityEngine.UI.Slider;

namespace CYDAVIK.Mastery.Reading.Videos
{
    /// <summary>
    /// Tracks one video that is either streamed from its URL or downloaded to local storage, and
    /// lets callers wait until it can be played.
    /// </summary>
    public class PreparedVideo
    {
        public string VideoID { get; private set; }
        public bool IsReady { get; private set; }
        public bool FailedPreparing { get; private set; }
        public bool ShouldStream { get; private set; }

        [Inject] private ICoroutineService _coroutineService;
        // vvv Async dependent vvv // 
        public string _url = string.Empty;
        public string _localFilePath = string.Empty;
        private int _timeoutTime = 30;
        /// <summary>
        /// A streamed video plays from its URL; otherwise it plays from the local path, which stays
        /// empty until the download succeeds.
        /// </summary>
        public string PlayablePath 
        {
            get
            {
                if (ShouldStream)
                    return _url;

                return _localFilePath;
            }
        }

        private float _downloadProgress;
        private Slider _loadingBar;

        private IPromise _waitingForDownloadPromise;
        private UnityWebRequest _downloadRequest;
        private ICoroutineHandle _downloadCoroutine;
        
        // ^^^ Async dependent ^^^ //
        public PreparedVideo(string videoID, bool shouldStream, int timeoutTime)
        {
            VideoID = videoID;
            ShouldStream = shouldStream;
            FailedPreparing = false;
            _timeoutTime = timeoutTime;
        }

        public void SetURL(string url)
        {
            _url = url;
            if (ShouldStream)
            {
                // The only action needed is to set _url since it is already ready for streaming.
                IsReady = true;

                // In case anyone is waiting for this video, just mark the promise as resolved
                if (_waitingForDownloadPromise != null && _waitingForDownloadPromise.State == PromiseState.Pending)
                {
                    _waitingForDownloadPromise.Resolve();
                }
            }
        }
        public IPromise Download()
        {
            IPromise promise = new Promise();
            // A new download only starts when the video is not ready and no request is in flight.
            // In every other case the returned promise is never settled.
            if (!IsReady && _downloadRequest == null)
            {
                _downloadCoroutine = _coroutineService.RunCoroutine(DownloadVideoCoroutine(promise));
            }
            else
            {
                Debug.LogWarning("Is already downloading or already completed downloading video: " + VideoID);
            }
            return promise;
        }

        private IEnumerator<float> DownloadVideoCoroutine(IPromise promise)
        {
            // The file is named after the last segment of the URL, so two URLs with the same file
            // name write to the same file.
            string path = global::System.IO.Path.Combine(Application.persistentDataPath,
                                                         global::System.IO.Path.GetFileName(_url));

            _downloadRequest = null;

            // Tries at most three times and stops at the first success. Each try writes the file
            // again at the same path.
            for (int tries = 0; tries < 3; tries++)
            {
                _downloadRequest = new UnityWebRequest(_url, UnityWebRequest.kHttpVerbGET)
                {
                    downloadHandler = new DownloadHandlerFile(path),
                    timeout = _timeoutTime
                };

                _downloadRequest.SendWebRequest();

                // Polls every frame until the request ends or errors, and updates the progress bar
                // only while one is attached.
                while (!_downloadRequest.isDone && !_downloadRequest.isHttpError && !_downloadRequest.isNetworkError)
                {
                    if (_loadingBar != null)
                    {
                        _downloadProgress = _downloadRequest.downloadProgress;
                        _loadingBar.value = _downloadProgress;
                    }

                    yield return 0;
                }

                if (_downloadRequest.isDone && !_downloadRequest.isHttpError && !_downloadRequest.isNetworkError)
                {
                    break;
                }
            }

            // Checks the last attempt only, so a failure is reported only after all three tries
            // fail.
            if (_downloadRequest.isDone && !_downloadRequest.isHttpError && !_downloadRequest.isNetworkError)
            {
                // The local path gets a file scheme prefix so the player can open it as a URL.
                _localFilePath = global::System.IO.Path.Combine("file://", path);
                IsReady = true;

                if (_loadingBar != null)
                {
                    _loadingBar.gameObject.SetActive(false);
                    _loadingBar = null;
                }

                // Resolves the caller's own promise and any promise from a waiting caller, so both
                // learn the result.
                promise.Resolve();

                // In case anyone is waiting for this video, just mark the promise as resolved
                if (_waitingForDownloadPromise != null && _waitingForDownloadPromise.State == PromiseState.Pending)
                {
                    _waitingForDownloadPromise.Resolve();
                }
            }
            else
            {
                FailedPreparing = true;
                string exception = $"Failed to download video: {VideoID}";
                promise.Fail(new Exception(exception));
                if (_waitingForDownloadPromise != null && _waitingForDownloadPromise.State == PromiseState.Pending)
                {
                    _waitingForDownloadPromise.Fail(new Exception(exception));
                }
            }

            // Clearing the request afterwards lets Download start again after a failure; Dispose
            // clears it itself.
            _downloadRequest = null;
        }
        
        /// <summary>
        /// Returns a promise that resolves when the video is ready to play.
        /// It's best practice to always call this function before playing the video.
        /// </summary>
        /// <param name="loadingBarToUpdate">
        /// Pass in a loading bar to be updated with the download progress of the video.
        /// Don't worry about disabling the loading bar when it's loaded.
        /// </param>
        /// <returns>
        /// Returns a promise that resolves when the video is ready to play.
        /// </returns>
        public IPromise WaitUntilVideoIsReady(Slider loadingBarToUpdate = null)
        {
            // A ready video resolves at once and hides the bar the caller passed in, because no
            // progress is coming.
            if (IsReady)
            {
                if (loadingBarToUpdate != null)
                {
                    loadingBarToUpdate.gameObject.SetActive(false);
                }
                return Promise.Resolved();
            }

            if (FailedPreparing)
            {
                return Promise.Failed(new Exception("Failed to download video: " + VideoID));
            }

            // Only one waiter is kept: calling this again replaces the earlier pending promise,
            // which then never settles.
            _waitingForDownloadPromise = new Promise();

            // A bar is only attached for downloads; streamed videos report no progress.
            if (loadingBarToUpdate != null && !ShouldStream)
            {
                _loadingBar = loadingBarToUpdate;
                _loadingBar.gameObject.SetActive(true);
                // Shows progress already made in case the download started before this call.
                _loadingBar.value = _downloadProgress;
            }

            return _waitingForDownloadPromise;
        }

        /// <summary>
        /// Stops the download, releases the request and deletes the local file, then marks the
        /// video not ready so it can be prepared again.
        /// </summary>
        public void Dispose()
        {
            // Stop downloading
            if (_downloadCoroutine != null)
            {
                _coroutineService.KillCoroutines(_downloadCoroutine);
            }

            // Cut of the connections so we don't
            // leak any networking resources.
            if (_downloadRequest != null)
            {
                _downloadRequest.Abort();
                _downloadRequest = null;
            }

            // Delete the file from disk if it has been downloaded.
            if (!string.IsNullOrEmpty(_localFilePath) && global::System.IO.File.Exists(_localFilePath))
            {
                global::System.IO.File.Delete(_localFilePath);
            }

            IsReady = false;
            _localFilePath = string.Empty;
        }
    }
}
