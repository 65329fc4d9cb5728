/*
 * Prepares, downloads and plays videos through an AVProVideo MediaPlayer, shown on a
 * caller-supplied screen with a shared overlay UI for pause, skip, replay and advance.
 * PrepareVideo resolves a quality-specific URL and, unless streaming, queues a download; the
 * prepared entry is kept in a map keyed by video ID. Play then tears down the previous player, and
 * the SetupNewMediaPlayer coroutine builds a fresh MediaPlayer and display. PlayVideoWhenReady
 * opens the media once the prepared video is ready, and WaitForMediaPlayerCanPlay hands off to the
 * first-frame, finished and error handlers. Errors replay the same video once before the video is
 * skipped, and every exit path reports analytics and invokes the caller's finished callback.
 */
#pragma warning disable 0649

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CYDAVIK.CoroutineServices.V1.External;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.BackButton;
using CYDAVIK.Mastery.Reading.Quality;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.Reading.Videos
{
    public class VideoPlayer
    {
        #region Injected
        /// <summary>
        /// Injected collaborators are filled in by the IoC container, so they are null until the
        /// instance has been injected; Initialize guards only the back button against that.
        /// </summary>
        [Inject] protected IGameAssetService _gameAssetService { get; private set; }
        [Inject] private IVideoPlayerLearningAnalyticsReporter _analyticsReporter;
        [Inject] protected IQualitySettings _qualitySettings;
        [Inject] private IContainer _container;
        [Inject] private IReadingActivityService _activityService;
        [Inject] private IBackButtonService _backButton;
        #endregion
        
        #region Data
        /// <summary>
        /// Prepared videos keyed by video ID; each is paired with its replay flag. An entry exists
        /// from the moment PrepareVideo starts, not only once the download is done.
        /// </summary>
        private readonly Dictionary<string, ReplayPreparedVideo> _replayPreparedVideos = new Dictionary<string, ReplayPreparedVideo>();
        /// <summary>
        /// ID of the video most recently passed to Play; the error handler uses it to replay that
        /// video, and DestroyRemnantPlayer uses it to dispose that video.
        /// </summary>
        private string _latestVideoID = string.Empty;
        private MediaPlayer _mediaPlayer;
        private DisplayUGUI _mediaPlayerUgui;
        private Component _videoScreen;
        private VideoPlayerUI _videoPlayerUI;
        private Action _started;
        private Action _finished;
        /// <summary>
        /// Set just before the media is opened, so the first Resume after loading does not log an
        /// unpause event; Resume clears it.
        /// </summary>
        private bool _loadingNewVideo;
        /// <summary>
        /// Counts reload attempts for the current video; it is reset on a successful first frame,
        /// when retries run out, and in Dispose.
        /// </summary>
        private int _retryCount;
        /// <summary>
        /// With one retry, a failing video is played at most twice before it is skipped.
        /// </summary>
        private const int _maxRetries = 1;
        private bool _videoSkippable;
        private Vector2? _videoFrameSize;
        private float _loadingWaitTimer;
        /// <summary>
        /// Seconds of accumulated frame time allowed between the media reporting it can play and a
        /// texture becoming available.
        /// </summary>
        private const float _maxWaitTimer = 1f;
        private bool _replayEnabled;
        private bool _skippableActiveOnPause;
        /// <summary>
        /// Request order is kept in _videoDownloadOrder alongside this map, so indexing that list
        /// picks the next waiting download in request order.
        /// </summary>
        private Dictionary<PreparedVideo, IPromise> _videoDownloadQueue = new Dictionary<PreparedVideo, IPromise>();
        /// <summary>
        /// Removal from this list must mirror removal from the queue map, since the next download
        /// is picked by list index.
        /// </summary>
        private List<PreparedVideo> _videoDownloadOrder = new List<PreparedVideo>();
        /// <summary>
        /// Render texture created per player setup and used as the display's default texture; it is
        /// released and destroyed before a new one is made and in Dispose.
        /// </summary>
        private RenderTexture _placeholderTexture;
        private bool _isUsingDefaultUI = true;

        /// <summary>
        /// Downloads beyond this count wait in the queue until a running one completes or fails.
        /// </summary>
        public int MaxSimultaneousDownloadCount = 1;
        /// <summary>
        /// Per-video download timeout used when PrepareVideo is given no positive override.
        /// </summary>
        public int DownloadTimeoutInSeconds = 30;

        /// <summary>
        /// When true, pausing also shows the advance button, which exits the player; ReplayVideo
        /// turns it on and Play turns it off.
        /// </summary>
        public bool SkippableActiveOnPause
        {
            get => _skippableActiveOnPause;
            set => _skippableActiveOnPause = value;
        }
        
        /// <summary>
        /// Decides whether finishing a video waits for replay/advance input or exits at once.
        /// </summary>
        public bool ReplayEnabled
        {
            get => _replayEnabled;
            set => _replayEnabled = value;
        }
        #endregion

        #region Delegates
        /// <summary>
        /// Each delegate starts as a no-op lambda, so it can be invoked without a null check unless
        /// a caller assigns null.
        /// </summary>
        public Action OnVideoPlayerPaused = () => { };
        public Action OnVideoPlayerResumed = () => { };
        public Action OnVideoSkipped = () => { };
        public Action OnVideoRestarted = () => { };        
        public Action OnVideoRestartUIRequested = () => { };
        #endregion

        /// <summary>
        /// Disables the back button on every call, but instantiates the UI prefab only once; later
        /// calls return immediately when the UI already exists.
        /// </summary>
        public IPromise Initialize()
        {
            if (_backButton != null) _backButton.IsEnabled = false;
            
            if (_videoPlayerUI)
                return Promise.Resolved();

            _videoPlayerUI = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("VideoPlayerUI").GetComponent<VideoPlayerUI>());
            
            // The UI stays hidden until Play activates it, and again until the first frame is
            // ready.
            _videoPlayerUI.gameObject.SetActive(false);

            return Promise.Resolved();
        }

        /// <summary>
        /// Needs Initialize to have run first, since it reads the Canvas from the instantiated UI.
        /// </summary>
        public IPromise SetVideoPlayerUICamera(RenderMode renderMode, Camera camera = null)
        {
            if (renderMode == RenderMode.ScreenSpaceCamera)
            {
                _videoPlayerUI.GetComponent<Canvas>().renderMode = renderMode;
                _videoPlayerUI.GetComponent<Canvas>().worldCamera = camera;
                // Sorting order is set only in camera mode; overlay mode leaves the previous value
                // untouched.
                _videoPlayerUI.GetComponent<Canvas>().sortingOrder = 3;
            }
            else
            {
                _videoPlayerUI.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                _videoPlayerUI.GetComponent<Canvas>().worldCamera = null;
            }
            
            return Promise.Resolved();
        }

        /// <summary>
        /// Calling again for an ID that is already prepared or still preparing resolves at once
        /// without a second download. Example: timeoutOverride 0 falls back to
        /// DownloadTimeoutInSeconds (30), while 10 gives a 10-second timeout.
        /// </summary>
        public IPromise PrepareVideo(string videoID, bool doesReplay = false, bool shouldStream = false, int timeoutOverride = 0)
        {
            int newDownloadTimeoutInSeconds = timeoutOverride > 0 ? timeoutOverride : DownloadTimeoutInSeconds;

            if (_replayPreparedVideos.ContainsKey(videoID))
            {
                return Promise.Resolved();
            }
            var video = new PreparedVideo(videoID, shouldStream, newDownloadTimeoutInSeconds);

            // Injects the new video before it is used, so its own injected services are available
            // when its URL is set and when it downloads.
            _container.Injector.Inject(video);
            // The entry is registered before the URL lookup starts, so Play can read it straight
            // after calling PrepareVideo even though the download is still pending.
            _replayPreparedVideos.Add(videoID, new ReplayPreparedVideo(doesReplay, video));
            return GetVideoUrl(video.VideoID).Chain(uri =>
            {
                video.SetURL(uri);
                // Streaming videos resolve as soon as the URL is known and are loaded later
                // straight from that URL.
                if (video.ShouldStream)
                    return Promise.Resolved();
                
                return DownloadVideo(video);

            }).Catch(e =>
            {
                // On failure the entry is dropped, so a later PrepareVideo or Play for the same ID
                // starts over instead of reusing a broken video.
                if (_replayPreparedVideos.ContainsKey(videoID))
                {
                    _replayPreparedVideos.Remove(videoID);
                }
            });
        }

        /// <summary>
        /// Returns a promise that settles when this video's download settles, whether it starts now
        /// or waits in the queue. Example with MaxSimultaneousDownloadCount 1: the first video
        /// makes the count 1 and starts at once, while a second makes the count 2 and waits.
        /// </summary>
        private IPromise DownloadVideo(PreparedVideo video)
        {
            IPromise newPromise = new Promise();
            _videoDownloadQueue.Add(video, newPromise);
            _videoDownloadOrder.Add(video);
            if (_videoDownloadQueue.Count <= MaxSimultaneousDownloadCount)
            {
                DownloadVideoThenUpdateQueue(video);
            }
            // Failures are also logged here; this handler does not change the promise that is
            // returned to the caller.
            newPromise.Catch(e => { Debug.LogError("Failed download: "+e); });
            return newPromise;
        }

        /// <summary>
        /// Settles the caller's promise from the queue, removes the video from both the map and the
        /// order list, and then starts the next waiting entry. Example with max 1 and queue A, B,
        /// C: when A ends, two remain, 2 &gt;= 1, so order[0] (B) starts.
        /// </summary>
        private void DownloadVideoThenUpdateQueue(PreparedVideo video)
        {
            video.Download()
                .Catch(e =>
                {
                    Debug.LogError("catch: "+ video.VideoID);
                    _videoDownloadQueue[video].Fail(e);
                    _videoDownloadQueue.Remove(video);
                    _videoDownloadOrder.Remove(video);
                    if (_videoDownloadQueue.Count >= MaxSimultaneousDownloadCount)
                    { 
                        DownloadVideoThenUpdateQueue(_videoDownloadOrder[MaxSimultaneousDownloadCount - 1]);
                    }
                })
                .Then(() =>
                {
                    _videoDownloadQueue[video].Resolve();
                    _videoDownloadQueue.Remove(video);
                    _videoDownloadOrder.Remove(video);
                    if (_videoDownloadQueue.Count >= MaxSimultaneousDownloadCount)
                    {
                        DownloadVideoThenUpdateQueue(_videoDownloadOrder[MaxSimultaneousDownloadCount - 1]);
                    }
                });
        }
        /// <summary>
        /// Returns false rather than throwing for a null or unknown ID.
        /// </summary>
        public bool IsVideoReady(string videoID)
        {
            return videoID != null && _replayPreparedVideos.ContainsKey(videoID) && _replayPreparedVideos[videoID].Video.IsReady;
        }
        
        /// <summary>
        /// Passing null as the loading bar waits without driving any progress UI.
        /// </summary>
        public IPromise WaitUntilVideoIsReady(string videoID)
        {
            if (videoID != null && _replayPreparedVideos.ContainsKey(videoID))
            {
                return _replayPreparedVideos[videoID].Video.WaitUntilVideoIsReady(null);
            }
            
            Debug.LogError("No video with ID: " + videoID);
            
            return Promise.Failed(new Exception("No video with ID: " + videoID));
        }

        /// <summary>
        /// Starts playback asynchronously; the started and finished callbacks fire later from the
        /// media handlers. If the ID was never prepared, preparation starts here and playback waits
        /// for it inside PlayVideoWhenReady.
        /// </summary>
        public void Play(string videoID, Component videoScreen, Action started, Action finished, bool skippable = true, Vector2? frameSize = null, bool replayEnabled = false, bool isUsingDefaultUI = true)
        {
            _isUsingDefaultUI = isUsingDefaultUI;
            if (isUsingDefaultUI)
            {
                _videoPlayerUI.gameObject.SetActive(true);
            }
            else
            {
                _videoPlayerUI.gameObject.SetActive(false);
            }

            if (!_videoPlayerUI)
            {
                throw new InvalidOperationException("VideoPlayer is not initialized. Please call Initialize method first");
            }

            if (videoID == null)
            {
                throw new InvalidOperationException("videoID cannot be null");
            }

            // Cleans up both the previous screen and the new one, since either may still carry a
            // DisplayUGUI from an earlier run.
            DestroyRemnantPlayer(_videoScreen);
            DestroyRemnantPlayer(videoScreen);
            // PrepareVideo adds the map entry synchronously, so the lookup on the next line finds
            // it even though the download has only just begun.
            if (!_replayPreparedVideos.ContainsKey(videoID))
            {
                Debug.LogWarning("No prepared video with id: " + videoID + ".  Trying to prepare video now.  Use PrepareVideo(videoID) to prepare before playing.");
                PrepareVideo(videoID);
            }
            var video = _replayPreparedVideos[videoID].Video;
            _videoScreen = videoScreen;
            _started = started;
            _finished = finished;
            _latestVideoID = videoID;

            _videoSkippable = skippable;
            _videoFrameSize = frameSize;

            ReplayEnabled = replayEnabled;
            // Reset for each new video; only ReplayVideo turns it back on.
            SkippableActiveOnPause = false;
            
            // Setup runs as a coroutine because the old MediaPlayer must be destroyed a frame
            // before the new display is wired up.
            Timing.RunCoroutine(SetupNewMediaPlayer( videoID, video, _videoScreen, skippable, frameSize));
        }

        /// <summary>
        /// Configures the overlay for this video, then waits for the prepared video before opening
        /// it in the MediaPlayer. A failed wait goes through the retry/skip error path instead of
        /// opening the media.
        /// </summary>
        private void PlayVideoWhenReady(PreparedVideo video, Component videoScreen, bool skippable, Vector2? frameSize, bool isUsingDefaultUI = true)
        {
            if (isUsingDefaultUI)
            {
                _videoPlayerUI.gameObject.SetActive(true);
                _videoPlayerUI.PauseButton.gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("UI Type is Custom");
                _videoPlayerUI.gameObject.SetActive(false);
                _videoPlayerUI.PauseButton.gameObject.SetActive(false);
            }

            // With a frame size the frame is resized and moved to the screen's position; without
            // one, its size delta and local position are zeroed.
            if (frameSize != null)
            {
                _videoPlayerUI.Frame.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, frameSize.Value.x);
                _videoPlayerUI.Frame.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, frameSize.Value.y);
                _videoPlayerUI.Frame.position = videoScreen.transform.position;
            }
            else
            {
                _videoPlayerUI.Frame.sizeDelta = Vector2.zero;
                _videoPlayerUI.Frame.localPosition = Vector3.zero;
            }

            _videoPlayerUI.PauseOverlay.SetActive(false);
            // Pause is attached only after the media opens, so tapping pause during loading does
            // nothing.
            _videoPlayerUI.PauseButton.onClick.RemoveAllListeners();

            _videoPlayerUI.SkipButton.gameObject.SetActive(skippable);
            _videoPlayerUI.SkipButton.onClick.RemoveAllListeners();
            _videoPlayerUI.SkipButton.onClick.AddListener(() =>
            {
                _analyticsReporter.LogTap(Input.mousePosition, true, "skip_video_btn");
                Skip();
            });

            _videoPlayerUI.ReplayButton.gameObject.SetActive(false);
            _videoPlayerUI.AdvanceButton.gameObject.SetActive(false);

            _videoScreen.gameObject.SetActive(true);

            // The flag lets the Then handler below skip opening the media once the Catch handler
            // has already run the error path.
            var readyFailed = false;
            video.WaitUntilVideoIsReady(_videoPlayerUI.LoadingBar)
                .Catch(e =>
                {
                    readyFailed = true;
                    var errMsg = video.VideoID + " automatically skipped: " + e;
                    Debug.LogError(errMsg);
                    _activityService.ReportError(ErrorSeverity.ERROR, errMsg, "", null);
                    HandleMediaPlayerError(ErrorCode.LoadFailed);
                })
                .Then(() =>
                {
                    if (readyFailed) return;
                    // Removing the listener before adding it keeps a single subscription when the
                    // same player is reused by a retry.
                    _mediaPlayer.Events.RemoveListener(OnMediaPlayerEvent);
                    _mediaPlayer.Events.AddListener(OnMediaPlayerEvent);

                    _loadingNewVideo = true;

                    // Opened without autoplay; playback starts from
                    // HandleMediaPlayerFirstFrameReady once a frame can be drawn.
                    _mediaPlayer.OpenMedia(MediaPathType.AbsolutePathOrURL, video._url, false);
                    Timing.RunCoroutine(WaitForMediaPlayerCanPlay());

                    _videoPlayerUI.PauseButton.onClick.AddListener(Pause);
                    _videoPlayerUI.PauseOverlayPlayButton.onClick.RemoveAllListeners();
                    _videoPlayerUI.PauseOverlayPlayButton.onClick.AddListener(() =>
                    {
                        _analyticsReporter.LogTap(Input.mousePosition, true, "unpause_video_btn");
                        Resume();
                    });                    
                });
        }

        /// <summary>
        /// Replaces the MediaPlayer and the placeholder texture, binds a DisplayUGUI on the current
        /// screen, and then hands off to PlayVideoWhenReady. It reads _videoScreen, which Play sets
        /// before starting this coroutine.
        /// </summary>
        private IEnumerator<float> SetupNewMediaPlayer(string videoID, PreparedVideo video, Component videoScreen, bool skippable, Vector2? frameSize)
        {
            if (_mediaPlayer != null)
            {UnityEngine.Object.Destroy(_mediaPlayer.gameObject); }
            if (_placeholderTexture != null)
            {
                _placeholderTexture.Release();
                UnityEngine.Object.Destroy(_placeholderTexture);
            }
            // 960x540 with a 32-bit depth buffer; this texture's aspect later drives
            // SetScreenWidth.
            RenderTexture rt = new RenderTexture(960, 540, 32);
            _placeholderTexture = rt;
            _mediaPlayer = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("AVProVideoMediaPlayer").GetComponent<MediaPlayer>());
            GameObject maskTransform = null;
            // For the "ThinkAloud" ID, the parent Mask is removed before the frame wait and put
            // back on the same object afterwards, with its graphic hidden and iOS output set to
            // BGRA.
            if (videoID == "ThinkAloud")
            {
                
                Mask oldMask = videoScreen.GetComponentInParent<Mask>();
                maskTransform = oldMask.gameObject;
                UnityEngine.Object.Destroy(oldMask);
            }
            
            yield return 0f; //wait for old media player to be destroyed
                                
            // Reuses a display already on the screen or adds one, so the screen has a display
            // bound to the new player.
            if (_videoScreen.gameObject.GetComponent<DisplayUGUI>() != null)
            {_mediaPlayerUgui = _videoScreen.gameObject.GetComponent<DisplayUGUI>();}
            else
            {_mediaPlayerUgui = _videoScreen.gameObject.AddComponent<DisplayUGUI>();}
                         
            rt.Create();

            _mediaPlayerUgui.DefaultTexture = rt;
            _mediaPlayerUgui.NoDefaultDisplay = false;
            _mediaPlayerUgui.ScaleMode = ScaleMode.StretchToFill;

            _mediaPlayerUgui.CurrentMediaPlayer = _mediaPlayer;

            if (videoID == "ThinkAloud" && maskTransform != null)
            {
                Mask newMask = null;
                if (maskTransform.gameObject.GetComponent<Mask>() != null)
                {
                    newMask = maskTransform.gameObject.GetComponent<Mask>();
                }
                else
                {
                    newMask = maskTransform.gameObject.AddComponent<Mask>();
                }
                newMask.showMaskGraphic = false;
                _mediaPlayerUgui.CurrentMediaPlayer.PlatformOptionsIOS.textureFormat = MediaPlayer.OptionsApple.TextureFormat.BGRA;
            }
            
            PlayVideoWhenReady(video, videoScreen, skippable, frameSize, _isUsingDefaultUI);
        }
        /// <summary>
        /// Disposes and forgets the last played video unless it is marked for replay or a retry is
        /// under way (_retryCount not zero), so a retry can still reuse its download. It also
        /// removes any DisplayUGUI from the given screen.
        /// </summary>
        private void DestroyRemnantPlayer(Component videoScreen)
        {
            if (_replayPreparedVideos.ContainsKey(_latestVideoID) && _retryCount == 0 && !_replayPreparedVideos[_latestVideoID].DoesReplay)
            {
                _replayPreparedVideos[_latestVideoID].Video.Dispose();
                _replayPreparedVideos.Remove(_latestVideoID);
            }

            DisplayUGUI display = videoScreen != null ? videoScreen.GetComponent<DisplayUGUI>() : null;
            if (display != null)
            {
                UnityEngine.Object.Destroy(display);
            }
        }

        /// <summary>
        /// Logs the pause position, pauses playback and, with the default UI, shows the pause
        /// overlay. When SkippableActiveOnPause is set, it also shows an advance button that exits
        /// the player.
        /// </summary>
        public void Pause()
        {
            if (_mediaPlayer) 
            {
                // Seconds are converted to milliseconds and truncated, as in ExitVideoPlayer.
                int resumeTimestampMs = (int)(_mediaPlayer.Control.GetCurrentTime() * 1000d);
                _analyticsReporter.LogSystemEventVideoPause(resumeTimestampMs);
                _mediaPlayer.Pause();
                
                if (_isUsingDefaultUI && _videoPlayerUI && _videoPlayerUI.PauseOverlay)
                {
                    _videoPlayerUI.PauseOverlay.SetActive(true);
                    if (SkippableActiveOnPause) 
                    {
                        _videoPlayerUI.AdvanceButton.onClick.RemoveAllListeners();
                        _videoPlayerUI.AdvanceButton.onClick.AddListener(() => {
                            ExitVideoPlayer();
                        });
                        _videoPlayerUI.AdvanceButton.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing once ExitVideoPlayer has deactivated the player object. Example: paused at
        /// 4.2 s, not loading, logs an unpause at 4200 ms, then plays and hides the overlay.
        /// </summary>
        public void Resume()
        {            
            if (_mediaPlayer && _mediaPlayer.gameObject.activeInHierarchy)
            {
                var control = _mediaPlayer.Control;
                if (control.IsPaused() && !_loadingNewVideo)
                {
                    int resumeTimestampMs = (int) (control.GetCurrentTime() * 1000d);
                    _analyticsReporter.LogSystemEventVideoUnPause(resumeTimestampMs);
                }
                
                _loadingNewVideo = false;
                _mediaPlayer.Play();
                // With a custom UI, resumption is announced through the delegate instead of
                // through the overlay.
                if (!_isUsingDefaultUI)
                {
                    ResumeVideoPlayerEvent();
                }

                if (_videoPlayerUI && _videoPlayerUI.PauseOverlay) 
                {
                    _videoPlayerUI.PauseOverlay.SetActive(false);
                    if (SkippableActiveOnPause) 
                    {
                        _videoPlayerUI.AdvanceButton.onClick.RemoveAllListeners();
                        _videoPlayerUI.AdvanceButton.gameObject.SetActive(false);
                    }
                }
            }
        }

        public void ResumeVideoPlayerEvent()
        {
            OnVideoPlayerResumed?.Invoke();
        }

        /// <summary>
        /// Treats a skip like a natural end, so replay handling or exit and the finished callback
        /// still follow. With no player, nothing is logged and nothing finishes.
        /// </summary>
        public void Skip()
        {
            if (_mediaPlayer)
            {
                int resumeTimestampMs = (int) (_mediaPlayer.Control.GetCurrentTime() * 1000d);
                _analyticsReporter.LogSystemEventVideoSkip(resumeTimestampMs);
                HandleMediaPlayerFinishedPlaying();
            }
        }

        #region MediaPlayer
        /// <summary>
        /// First waits, without a time limit, for metadata and CanPlay, then waits up to
        /// _maxWaitTimer for a texture. Example: at 60 fps the texture wait gives up after about 61
        /// frames, when the accumulated time passes 1 s, and reports LoadFailed.
        /// </summary>
        private IEnumerator<float> WaitForMediaPlayerCanPlay()
        {
            var mediaPlayerControl = _mediaPlayer.Control;

            while (!mediaPlayerControl.HasMetaData() || !mediaPlayerControl.CanPlay()) 
            {
                yield return 0f; //wait until video is ready to play
            }

            _loadingWaitTimer = 0;
            while (_mediaPlayer.TextureProducer == null || (_mediaPlayer.TextureProducer != null && _mediaPlayer.TextureProducer.GetTextureCount() <= 0)) 
            {
                if (_loadingWaitTimer > _maxWaitTimer)
                {
                    HandleMediaPlayerError(ErrorCode.LoadFailed);
                    yield break;
                }
                _loadingWaitTimer += Time.deltaTime;
                yield return 0f; //wait until video is ready to draw
            }

            HandleMediaPlayerFirstFrameReady();
        }
        
        /// <summary>
        /// Only finish and error events are handled; other AVProVideo event types are ignored.
        /// </summary>
        private void OnMediaPlayerEvent(MediaPlayer mediaPlayer, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
        {
            switch (eventType)
            {
                case MediaPlayerEvent.EventType.FinishedPlaying:
                    HandleMediaPlayerFinishedPlaying();
                    break;
                case MediaPlayerEvent.EventType.Error:
                    HandleMediaPlayerError(errorCode);
                    break;
            }
        }

        /// <summary>
        /// Replays the same video while retries remain. Once they are spent, it still logs the
        /// start, fires the started callback and skips, so callers always get started followed by
        /// finished. Example: the first error moves _retryCount from 0 to 1 and replays; the second
        /// finds 1 &gt;= 1, resets to 0 and skips.
        /// </summary>
        private void HandleMediaPlayerError(ErrorCode errorCode)
        {
            string activityPayloadMessage = $"{_latestVideoID} has following error: {errorCode}";
            var retryMessage = $"\nRetrying reload: {_retryCount + 1} of max {_maxRetries}";
            var droppingMessage = $"\nSkipping video Reload retry reached: {_retryCount} of max {_maxRetries}";
            if (_retryCount >= _maxRetries)
            {
                activityPayloadMessage += droppingMessage;
            }
            else
            {
                activityPayloadMessage += retryMessage;
            }
            Debug.LogError(activityPayloadMessage);
            _activityService.ReportError(ErrorSeverity.ERROR, activityPayloadMessage, "", null);
            if (_retryCount < _maxRetries)
            {
                _retryCount++;
                // The seventh argument is replayEnabled, so a retry plays without replay;
                // isUsingDefaultUI falls back to true.
                Play(_latestVideoID, _videoScreen, _started, _finished, _videoSkippable, _videoFrameSize,false);
            }
            else
            {
                _retryCount = 0;                
                if (_started != null) 
                {
                    var durationMs = _mediaPlayer.Info.GetDuration() * 1000d;
                    _analyticsReporter.LogStartVideo((int)durationMs, Path.GetFileNameWithoutExtension(_mediaPlayer.MediaPath.Path), _mediaPlayer.MediaPath.Path);
                    _started();
                }
                
                Skip();
            }
        }

        /// <summary>
        /// Runs once a texture exists: clears retries, sets the screen aspect, shows or hides the
        /// UI, fires started, then starts playback from the beginning.
        /// </summary>
        private void HandleMediaPlayerFirstFrameReady()
        {
            _retryCount = 0;
            SetScreenWidth();
            
            
            if (_isUsingDefaultUI) 
            {
                if (_videoPlayerUI)
                {
                    _videoPlayerUI.gameObject.SetActive(true); // only show after video finished loading
                }
            } else if (_videoPlayerUI)
            {
                _videoPlayerUI.gameObject.SetActive(false);
            }
            
            if (_started != null) 
            {
                var durationMs = _mediaPlayer.Info.GetDuration() * 1000d;
                _analyticsReporter.LogStartVideo((int)durationMs, Path.GetFileNameWithoutExtension(_mediaPlayer.MediaPath.Path), _mediaPlayer.MediaPath.Path);
                _started();   
            }
            

            // Stop followed by Resume plays from the start; _loadingNewVideo, still set, keeps
            // Resume from logging this as an unpause.
            _mediaPlayer.Stop();
            Resume();
        }

        /// <summary>
        /// Pauses on the last frame. With replay enabled it waits for the user to choose replay or
        /// advance; otherwise it exits at once.
        /// </summary>
        private void HandleMediaPlayerFinishedPlaying()
        {
            _mediaPlayer.Pause();

            if(ReplayEnabled)
            {
                // Pause listeners are cleared while the end screen is up; ReplayVideo adds Pause
                // back.
                _videoPlayerUI.PauseButton.onClick.RemoveAllListeners();
                _videoPlayerUI.ReplayButton.onClick.RemoveAllListeners();
                _videoPlayerUI.ReplayButton.onClick.AddListener(() => {
                    ReplayVideo();
                });

                if (_isUsingDefaultUI)
                {
                    if (_videoPlayerUI)
                    {
                        _videoPlayerUI.ReplayButton.gameObject.SetActive(true);
                        _videoPlayerUI.AdvanceButton.gameObject.SetActive(true);
                    }
                }
                else
                {
                    OnVideoRestartUIRequested?.Invoke();
                }

                _videoPlayerUI.AdvanceButton.onClick.RemoveAllListeners();
                _videoPlayerUI.AdvanceButton.onClick.AddListener(() => {
                    ExitVideoPlayer();
                });
            }
            else
            {
                ExitVideoPlayer();
            }
        }

        /// <summary>
        /// Seeks to zero and plays again. From here on, pausing also offers the advance button.
        /// </summary>
        public void ReplayVideo()
        {
            SkippableActiveOnPause = true;
            _mediaPlayer.Control.SeekFast(0.0f);
            _mediaPlayer.Play();
            _videoPlayerUI.ReplayButton.gameObject.SetActive(false);
            _videoPlayerUI.AdvanceButton.gameObject.SetActive(false);
            _videoPlayerUI.AdvanceButton.gameObject.SetActive(false);
            _videoPlayerUI.PauseButton.onClick.AddListener(Pause);
        }

        /// <summary>
        /// Deactivating the player object also makes later Resume calls do nothing. The end event
        /// records the position reached against the total duration, both in whole milliseconds.
        /// </summary>
        public void ExitVideoPlayer()
        {
            _mediaPlayer.Pause();
            _mediaPlayer.gameObject.SetActive(false);

            if (_videoPlayerUI)
            {
                _videoPlayerUI.gameObject.SetActive(false);
            }

            if (_finished != null)
            {
                var currentTimeMs = (int)(_mediaPlayer.Control.GetCurrentTime() * 1000d);
                var durationMs = (int)(_mediaPlayer.Info.GetDuration() * 1000d);
                _analyticsReporter.LogEndVideo(currentTimeMs, durationMs, Path.GetFileNameWithoutExtension(_mediaPlayer.MediaPath.Path));
                _finished();
            }
        }
        #endregion
        
        /// <summary>
        /// Sets the screen's width from its height using the display's default texture aspect. With
        /// the 960x540 placeholder, the multiplier is about 1.778, so a y scale of 1 gives an x
        /// scale of about 1.778.
        /// </summary>
        private void SetScreenWidth()
        {
            var screenTransform = _videoScreen.transform;
            var scale = screenTransform.localScale;
            var texture = _mediaPlayerUgui.DefaultTexture;
            var multiplier = texture.width / (float)texture.height;
            scale.x = scale.y * multiplier;
            screenTransform.localScale = scale;
        }

        /// <summary>
        /// Tears down everything created by Initialize and Play and disposes every prepared video;
        /// Initialize must be called again before the next Play.
        /// </summary>
        public void Dispose()
        {
            _retryCount = 0;
            if (_videoScreen != null)
            {
                var spriteRenderer = _videoScreen.GetComponent<SpriteRenderer>();
                if (spriteRenderer)
                {
                    spriteRenderer.color = Color.black; //black screen until video starts
                }

                var rawImage = _videoScreen.GetComponent<RawImage>();
                if (rawImage)
                {
                    rawImage.color = Color.black; //black screen until video starts
                }
            }

            // Runs while _videoScreen and _latestVideoID are still set, so the last video's
            // display and prepared entry are cleaned up first.
            DestroyRemnantPlayer(_videoScreen);

            if (_videoPlayerUI != null)
            {UnityEngine.Object.Destroy(_videoPlayerUI.gameObject);}
            
            foreach (var video in _replayPreparedVideos.Values) {
                //will dispose all prepared videos that were not played
                video.Video.Dispose();
            }
            _replayPreparedVideos.Clear();
            if (_mediaPlayer != null)
            {UnityEngine.Object.Destroy(_mediaPlayer.gameObject);}
            _mediaPlayer = null;
            if (_placeholderTexture != null)
            {
                _placeholderTexture.Release();
                UnityEngine.Object.Destroy(_placeholderTexture);
                _placeholderTexture = null;
            }
            _mediaPlayerUgui = null;
            _videoScreen = null;
            _videoPlayerUI = null;
            _started = null;
            _finished = null;
        }

        /// <summary>
        /// Determines the url for the current video quality setting, falling back to the name without the quality suffix
        /// </summary>
        /// <param name="Name">The video name</param>
        /// <returns>The video url</returns>
        private IPromise<string> GetVideoUrl(string Name)
        {
            Promise<string> Result = new Promise<string>();

            // Keeps the unsuffixed name for the fallback lookup. Example: "intro" is first looked
            // up as "intro" plus the quality suffix, and only a missing-manifest-value error
            // triggers a second lookup of "intro".
            var LowQualityName = Name;
            Name += _qualitySettings.GetVideoQualitySuffix();
            _gameAssetService.GetUrl(Name).Then(X =>
            {
                Result.Resolve($"{X}");
            }).Catch(E =>
            {
                if (E is CYDAVIK.CDNServices.V1.Exceptions.ManifestValueMissingException)
                {
                    _gameAssetService.GetUrl(LowQualityName).Then(X =>
                    {
                        Result.Resolve($"{X}");
                    }).Catch(E2 =>
                    {
                        Debug.LogException(E2);
                        Result.Fail(new Exception($"Missing value in manifest: {LowQualityName}"));
                    });
                }
                else
                {
                    Debug.LogException(E);
                    Result.Fail(new Exception($"Missing value in manifest: {Name}"));
                }
            });

            return Result;
        }

        /// <summary>
        /// Pairs a prepared video with its replay flag; DestroyRemnantPlayer keeps entries whose
        /// DoesReplay is true.
        /// </summary>
        private class ReplayPreparedVideo
        {
            public bool DoesReplay;
            public PreparedVideo Video;

            public ReplayPreparedVideo(bool doesReplay, PreparedVideo video)
            {
                DoesReplay = doesReplay;
                Video = video;
            }
        }
    }
}
