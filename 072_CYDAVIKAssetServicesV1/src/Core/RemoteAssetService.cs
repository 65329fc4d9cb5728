/*
 * Fetches remote assets for Unity and returns each result through a promise the caller can cancel.
 * Text and byte requests go through the injected web service and request factory, and promise
 * continuations translate the response. Textures, audio clips and file downloads instead drive
 * UnityWebRequest inside coroutines started on the coroutine service, which report progress frame
 * by frame. The text, byte, audio and cache paths sort results the same way: success resolves, a
 * 404 logs a warning and fails with MissingAssetException, and other failures fail with
 * AssetRequestFailedException or AssetProcessingException. Every unexpected failure except the
 * texture download error is logged as fatal first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CYDAVIK.AssetServices.V1.Exceptions;
using CYDAVIK.AssetServices.V1.Interfaces;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Exceptions;
using CYDAVIK.Promises.V1.Core.Events;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.WebServices.V1.Core;
using CYDAVIK.WebServices.V1.Interfaces;
using UnityEngine;
using UnityEngine.Networking;

namespace CYDAVIK.AssetServices.V1.Core
{
    public partial class RemoteAssetService : IRemoteAssetService
    {
        /// <summary>
        /// {0} takes the request Uri and {1} the status code, or "none" when the web service
        /// returned a null response.
        /// </summary>
        private const string _unexpectedResponseErrorFormat =
            "Web request to {0} returned status code {1}";

        /// <summary>
        /// Used by the Catch handlers; the caught exception goes to the log as a separate argument.
        /// </summary>
        private const string _assetRequestFailedErrorFormat =
            "Fetching asset failed at {0}";

        /// <summary>
        /// Runs the texture, audio and cache coroutines; its handle is also used to kill the
        /// texture coroutine.
        /// </summary>
        private readonly ICoroutineService _coroutineService;
        /// <summary>
        /// Sends the requests that _webRequestFactory builds for the text and byte paths.
        /// </summary>
        private readonly IWebService _webService;
        private readonly IWebRequestFactory _webRequestFactory;
        /// <summary>
        /// Takes a warning for each 404 and a fatal entry for other failures.
        /// </summary>
        private readonly ILogService _logService;

        public RemoteAssetService(
            ICoroutineService coroutineService,
            IWebService webService,
            IWebRequestFactory webRequestFactory,
            ILogService logService)
        {
            _coroutineService = coroutineService;
            _webService = webService;
            _webRequestFactory = webRequestFactory;
            _logService = logService;
        }

        /// <summary>
        /// Used for requesting assets such as JSON, XML, HTML as a text.
        /// Does not support caching.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public IPromise<string> RequestText(IRemoteAssetRequest request)
        {
            var promise = new Promise<string>();

            // The factory builds a GET for the request Uri. The inner promise settles later, so
            // its outcome is copied into promise by the handlers below.
            var webRequest = _webRequestFactory.Create(request.Uri, HttpMethod.Get);
            var requestPromise = _webService.Request(webRequest);
            // A null response is reported as an unexpected failure without a status code.
            requestPromise.Then(webResponse =>
            {
                // Success
                if (webResponse != null && webResponse.Success)
                {
                    var responseText = webResponse.GetText();
                    promise.Resolve(responseText);
                }
                // Do not log an error for missing text assets.
                // This happens when a web page is not found or web
                // resource is not available.
                else if (webResponse != null && webResponse.StatusCode == 404)
                {
                    var errorMessage = string.Format("Could not find text at {0}", request.Uri);
                    _logService.Warn(errorMessage);
                    promise.Fail(new MissingAssetException(request.Uri, errorMessage));
                }
                // An unexpected server error has occurred
                else
                {
                    // A 500 response prints 500 here. A null response prints "none" instead, which
                    // is why both branches of the conditional are typed as object.
                    var errorMessage = string.Format(
                        _unexpectedResponseErrorFormat,
                        request.Uri,
                        webResponse != null ? (object)webResponse.StatusCode : "none");
                    _logService.Fatal(errorMessage);
                    promise.Fail(new AssetRequestFailedException(request.Uri, errorMessage));
                }
            });

            requestPromise.Catch(exception =>
            {
                // A cancellation from the inner promise is passed on without a log entry. Any
                // other exception is logged with the Uri, and then the same exception fails
                // promise.
                if (exception as PromiseCanceledException == null)
                    _logService.Fatal(string.Format(_assetRequestFailedErrorFormat, request.Uri), exception);

                promise.Fail(exception);
            });

            promise.CancelRequested += (sender, args) =>
            {
                // The inner request is asked to cancel only while it is still pending. promise is
                // not failed here; it settles only through the inner request's handlers.
                if (requestPromise.State == PromiseState.Pending)
                    requestPromise.RequestCancel();
            };

            return promise;
        }

        /// <summary>
        /// Used to retrieve a Texture2D.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public IPromise<Texture2D> RequestTexture(IRemoteAssetRequest request)
        {
            var promise = new Promise<Texture2D>();

            // The handle is kept so that a cancel can stop the download; the coroutine settles
            // promise itself.
            var ch = _coroutineService.RunCoroutine(GetTexture(request, promise));
            promise.CancelRequested += (sender, args) =>
            {
                // This acts only on a pending promise. The coroutine is killed first so that it
                // can no longer settle promise, and then promise fails with
                // PromiseCanceledException.
                if (promise.State == PromiseState.Pending)
                {
                    _coroutineService.KillCoroutines(ch);
                    promise.Fail(new PromiseCanceledException());
                }
            };

            return promise;
        }

        private IEnumerator<float> GetTexture(IRemoteAssetRequest request, IPromise<Texture2D> promise)
        {
            // using disposes the request when the coroutine leaves this block, whether the
            // download succeeded or failed.
            using (var uwr = UnityWebRequestTexture.GetTexture(request.Uri.AbsoluteUri))
            {
                var asyncOperation = uwr.SendWebRequest();

                // Each pass waits one frame and then publishes the operation's progress. Once
                // isDone turns true, no final progress value is set.
                while (!asyncOperation.isDone)
                {
                    yield return 0;
                    promise.SetProgress(asyncOperation.progress);
                }

                // HTTP and network errors are treated the same here. A 404 also fails with
                // AssetRequestFailedException, which carries only uwr.error, and nothing is
                // logged.
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    promise.Fail(new AssetRequestFailedException(uwr.error));
                }
                else
                {
                    var texture = DownloadHandlerTexture.GetContent(uwr);
                    // A null texture from a successful response counts as a processing failure,
                    // not a request failure.
                    if (texture == null)
                    {
                        var errorMessage = "Failed to create texture from: " + request.Uri.AbsolutePath + ".";
                        _logService.Fatal(errorMessage);
                        promise.Fail(new AssetProcessingException(errorMessage));
                    }
                    else
                        promise.Resolve(texture);
                }
            }
        }

        /// <summary>
        /// Used to retrieve an AudioClip. 
        /// Does not support caching because it is streamed.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public IPromise<AudioClip> RequestAudioClip(IRemoteAssetRequest request)
        {
            var promise = new Promise<AudioClip>();
            // No coroutine handle is kept; the coroutine handles cancellation itself by aborting
            // the request.
            _coroutineService.RunCoroutine(RequestAudioClipCoroutine(request, promise));
            return promise;
        }

        private IEnumerator<float> RequestAudioClipCoroutine(IRemoteAssetRequest request, IPromise<AudioClip> promise)
        {
            // GetAudioType picks the AudioType from the Uri's file extension, and an unrecognised
            // extension passes AudioType.UNKNOWN.
            var www = UnityWebRequestMultimedia.GetAudioClip(request.Uri.ToString(),
                GetAudioType(request.Uri.ToString()));

            // The finally disposes the request on every exit, including the yield break after a
            // cancel and disposal of a suspended iterator.
            try
            {
                // The cancel handler below captures this flag, so once the wait returns the
                // coroutine can tell an abort it caused apart from other outcomes.
                var isCancelled = false;
                promise.CancelRequested += (sender, args) =>
                {
                    if (promise.State == PromiseState.Pending)
                    {
                        isCancelled = true;
                        www.Abort();
                    }
                };

                // Suspends until the request finishes, whether it completes, fails or is aborted
                // by the cancel handler.
                yield return _coroutineService.WaitUntilDone(www.SendWebRequest());

                // Checked before the error branches so that an aborted request fails with
                // PromiseCanceledException and is not reported or logged as an error.
                if (isCancelled)
                {
                    promise.Fail(new PromiseCanceledException());
                    yield break;
                }

                // Check for HTTP error codes
                if (www.isHttpError)
                {
                    // Handle 404
                    if (www.responseCode == 404)
                    {
                        var errorMessage = string.Format("Could not find audio at {0}", request.Uri);
                        _logService.Warn(errorMessage);
                        promise.Fail(new MissingAssetException(request.Uri, errorMessage));
                    }
                    // An unexpected server error has occurred
                    else
                    {
                        var errorMessage = string.Format(
                            "Web request to {0} returned status code {1} and error {2}", request.Uri,
                            www.responseCode, www.error);
                        _logService.Fatal(errorMessage);
                        promise.Fail(new AssetRequestFailedException(request.Uri, errorMessage));
                    }
                }
                else if (www.isNetworkError)
                {
                    var errorMessage = string.Format("Web request to {0} failed with error {1}", request.Uri,
                        www.error);
                    _logService.Fatal(errorMessage);
                    promise.Fail(new AssetRequestFailedException(request.Uri, errorMessage));
                }
                else
                {
                    // A null clip from a successful response becomes an AssetProcessingException,
                    // and the message names the request's final url.
                    var clip = DownloadHandlerAudioClip.GetContent(www);

                    if (null != clip)
                        promise.Resolve(clip);
                    else
                    {
                        var message = string.Format(
                            "Failed to create AudioClip from {0}. Is the format supported on this platform?",
                            www.url);
                        _logService.Fatal(message);
                        promise.Fail(new AssetProcessingException(message));
                    }
                }
            }
            finally
            {
                if (www != null)
                    www.Dispose();
            }
        }

        /// <summary>
        /// Matches the extension of the whole uri string, ignoring case. For example, a uri ending
        /// in clip.MP3 gives ".MP3", which is trimmed and lowered to "mp3" and returns MPEG. Only
        /// the four listed extensions match, so "aif" or a missing extension returns UNKNOWN.
        /// </summary>
        private AudioType GetAudioType(string uri)
        {
            switch (Path.GetExtension(uri).TrimStart('.').ToLower())
            {
                case "mp3":
                    return AudioType.MPEG;
                case "wav":
                    return AudioType.WAV;
                case "aiff":
                    return AudioType.AIFF;
                case "ogg":
                    return AudioType.OGGVORBIS;
            }

            return AudioType.UNKNOWN;
        }

        /// <summary>
        /// Used for requesting assets such as JSON, XML, HTML as byte[].
        /// Does not support caching.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public IPromise<byte[]> RequestBytes(IRemoteAssetRequest request)
        {
            var promise = new Promise<byte[]>();

            // Follows the same flow as RequestText, but resolves with the raw body from GetBytes
            // instead of text.
            var webRequest = _webRequestFactory.Create(request.Uri, HttpMethod.Get);
            var requestPromise = _webService.Request(webRequest);
            requestPromise.Then(webResponse =>
            {
                // Success
                if (webResponse != null && webResponse.Success)
                {
                    var responseBytes = webResponse.GetBytes();
                    promise.Resolve(responseBytes);
                }
                // Do not log an error for missing text assets.
                // This happens when a web page is not found or web
                // resource is not available.
                else if (webResponse != null && webResponse.StatusCode == 404)
                {
                    var errorMessage = string.Format(
                        "Could not find data at {0}", request.Uri);
                    _logService.Warn(errorMessage);
                    promise.Fail(new MissingAssetException(request.Uri, errorMessage));
                }
                // An unexpected server error has occurred
                else
                {
                    var errorMessage = string.Format(
                        _unexpectedResponseErrorFormat,
                        request.Uri,
                        webResponse != null ? (object)webResponse.StatusCode : "none");
                    _logService.Fatal(errorMessage);
                    promise.Fail(new AssetRequestFailedException(request.Uri, errorMessage));
                }
            });

            requestPromise.Catch(exception =>
            {
                // Cancellations pass through unlogged; any other exception is logged with the Uri
                // before it fails promise.
                if (exception as PromiseCanceledException == null)
                    _logService.Fatal(string.Format(_assetRequestFailedErrorFormat, request.Uri), exception);

                promise.Fail(exception);
            });

            promise.CancelRequested += (sender, args) =>
            {
                // Only a pending inner request is asked to cancel; promise settles through the
                // handlers above.
                if (requestPromise.State == PromiseState.Pending)
                    requestPromise.RequestCancel();
            };

            return promise;
        }

        /// <summary>
        /// Used to download a remote asset into a local cache file.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cacheFilePath"></param>
        /// <returns></returns>
        public IPromise CacheBytes(IRemoteAssetRequest request, string cacheFilePath)
        {
            // Passing null selects the default DownloadHandlerFile, which writes to cacheFilePath.
            return CacheBytes(request, cacheFilePath, null);
        }

        public IPromise CacheBytes(IRemoteAssetRequest request, string cacheFilePath,
            DownloadHandler customHandler)
        {
            var promise = new Promise();
            // The coroutine does all the work, including registering the cancel handler, and
            // settles promise when it ends.
            _coroutineService.RunCoroutine(OnCacheBytes(request, cacheFilePath, promise, customHandler));
            return promise;
        }

        private IEnumerator<float> OnCacheBytes(IRemoteAssetRequest request, string cacheFilePath,
            IPromise promise, DownloadHandler customHandler)
        {
            // The parent directory is created first so that the default file handler has somewhere
            // to write.
            var directory = Path.GetDirectoryName(cacheFilePath);
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            // If there is no custom handler specified,
            // use the DownloadHandlerFile.
            var downloadHandler = customHandler ?? new DownloadHandlerFile(cacheFilePath);
            // Disposed in the finally below on every exit, including the exits after a cancel.
            var www = UnityWebRequest.Get(request.Uri.ToString());
            try
            {
                var isCancelled = false;
                promise.CancelRequested += (sender, args) =>
                {
                    if (promise.State == PromiseState.Pending)
                    {
                        isCancelled = true;
                        www.Abort();
                    }
                };

                // This replaces the handler that UnityWebRequest.Get supplies. With a custom
                // handler, cacheFilePath is used only to create the directory.
                www.downloadHandler = downloadHandler;
                var asyncOperation = www.SendWebRequest();
                // Unlike the audio path, this checks for a cancel on every frame, so promise fails
                // on the first check after Abort instead of waiting for the request to finish.
                while (!asyncOperation.isDone)
                {
                    if (isCancelled)
                    {
                        promise.Fail(new PromiseCanceledException());
                        yield break;
                    }
                    promise.SetProgress(www.downloadProgress);
                    yield return 0;
                }
                // Catches a cancel that arrives on the frame the operation completes, after the
                // loop above has stopped checking.
                if (isCancelled)
                {
                    promise.Fail(new PromiseCanceledException());
                    yield break;
                }
                // Publishes the final progress, which the loop skips once isDone turns true.
                promise.SetProgress(www.downloadProgress);

                // Check for HTTP error codes
                if (www.isHttpError)
                {
                    // Handle 404
                    if (www.responseCode == 404)
                    {
                        // A 404 only logs a warning and fails promise with MissingAssetException,
                        // the same as the other request paths.
                        var errorMessage = string.Format("Could not find audio at {0}", request.Uri);
                        _logService.Warn(errorMessage);
                        promise.Fail(new MissingAssetException(request.Uri, errorMessage));
                    }
                    // An unexpected server error has occurred
                    else
                    {
                        var errorMessage = string.Format(
                            "Web request to {0} returned status code {1} and error {2}", request.Uri,
                            www.responseCode, www.error);
                        _logService.Fatal(errorMessage);
                        promise.Fail(new AssetRequestFailedException(request.Uri, errorMessage));
                    }
                }
                else if (www.isNetworkError)
                {
                    var errorMessage = string.Format("Web request to {0} failed with error {1}", request.Uri,
                        www.error);
                    _logService.Fatal(errorMessage);
                    promise.Fail(new AssetRequestFailedException(request.Uri, errorMessage));
                }
                else
                {
                    // Resolves with no value; the data stays wherever downloadHandler put it,
                    // which by default is the file at cacheFilePath.
                    promise.Resolve();
                }
            }
            finally
            {
                if (www != null)
                    www.Dispose();
            }
        }
    }
}
