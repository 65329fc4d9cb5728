using System;
using System.Threading.Tasks;
using CYDAVIK.VideoPlayerService.Data;
using CYDAVIK.VideoPlayerService.Exceptions;
using CYDAVIK.VideoPlayerService.Helpers;
using Cysharp.Threading.Tasks;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.Events;

namespace CYDAVIK.VideoPlayerService.VideoPlayers
{
    /// <summary>
    /// Base for players built on an AVPro MediaPlayer. Setup must run before any other member,
    /// because it attaches the event listener and stores the settings that SetVideoUrl reads. Every
    /// public member except Dispose throws ObjectDisposedException once disposed.
    /// </summary>
    internal abstract class VideoPlayerBase : MonoBehaviour, IVideoPlayer
    {
        /// <summary>
        /// Matched against exception messages in VerifyAndFormatUrl to distinguish timeouts from
        /// other failures.
        /// </summary>
        private const string TimedOutErrorMessage = "timed out";

        [SerializeField] private MediaPlayer _videoPlayer;
        [SerializeField] internal Transform BufferSpinnerBase;

        protected VideoPlayerSettings _videoPlayerSettings;

        private Action<IVideoPlayer> _onPlay;
        private Action<IVideoPlayer> _onPause;
        private Action<IVideoPlayer> _onSkipped;
        private Action<IVideoPlayer> _onStopped;
        private Action<IVideoPlayer> _onCompleted;
        
        /// <summary>
        /// Set only by PlayVideoPlayer. Cleared by pause, stop, completion and setting a new URL.
        /// </summary>
        private bool _isPlaying;
        private bool _isBuffering;

        #region Setup

        internal virtual void Setup(VideoPlayerSettings videoPlayerSettings)
        {
            // Throws before any settings or listeners are applied, so a failed Setup leaves this
            // component unconfigured.
            if(_videoPlayer == null)
            {
                throw new VideoPlayerMissingVideoPlayerComponentException();
            }

            _videoPlayerSettings = videoPlayerSettings;

            // Starts with the spinner hidden until the player reports buffering.
            ShowBufferImpl(false);
            _videoPlayer.Events.AddListener(OnMediaPlayerEvent);
        }
        
        #endregion Setup

        #region Video Player Events

        private void OnMediaPlayerEvent(MediaPlayer mediaPlayer, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
        {
            switch (eventType)
            {
                // Player errors are reported to subscribers as a skip. There is no separate error
                // callback.
                case MediaPlayerEvent.EventType.Error:
                    Debug.LogError($"OnMediaPlayerEvent Error: {errorCode}, skipping video", this);
                    InvokeOnSkippedEvent();
                    break;
                
                case MediaPlayerEvent.EventType.FinishedPlaying:
                    // Gets called when the video play back has reached the end of the video
                    _isPlaying = false;
                    InvokeOnCompleteEvent();
                    break;
                
                // Empty case that shares the StartedBuffering branch, so a stall also shows the
                // spinner.
                case MediaPlayerEvent.EventType.Stalled:
                    // Gets called when the video player has detected a stall, we enable a spinner at this point.
                case MediaPlayerEvent.EventType.StartedBuffering:
                    _isBuffering = true;
                    ShowBufferImpl(_isBuffering);
                    break;
                
                // Empty case that shares the FinishedBuffering branch, so recovering from a stall
                // hides the spinner.
                case MediaPlayerEvent.EventType.Unstalled:
                    // Gets called when the video player has recovered from a stall.

                    // Fall through
                case MediaPlayerEvent.EventType.FinishedBuffering:
                    _isBuffering = false;
                    ShowBufferImpl(_isBuffering);
                    break;
            }
        }

        #endregion Video Player Events

        #region IVideoPlayer Properties
        #region Interactable
        /// <summary>
        /// Used to determine if this IVideoPlayer is interactable.
        /// </summary>
        public bool Interactable 
        {
            get
            {
                CheckIfDisposed();
                return _interactable;
            }
            
            set
            {
                CheckIfDisposed();
                _interactable = value;
                // Runs on every assignment, even when the value has not changed.
                SetInteractivity();
            }
        }
        
        /// <summary>
        /// Used for re-enabling the ability to oth skip and full screen on VR thumbsticks/joysticks
        /// </summary>
        protected abstract void SetInteractivity();
        
        // Backing field
        private bool _interactable = true;
        #endregion Interactable

        #region Disposed
        /// <summary>
        /// Used to determine if this IVideoPlayer is Disposed or not
        /// </summary>
        public bool Disposed { get; private set; }
        
        #endregion Disposed
        #endregion IVideoPlayer Properties

        #region IVideoPlayer Methods
         #region Setting Video URL
        /// <summary>
        /// Use this to set the video url for you video player.
        /// </summary>
        /// <param name="videoUrl">Web based url for your video</param>
        /// <returns>This returns an awaitable Task MixedRealityVideoPlayer.SetVideoUrl</returns>
        /// <exception cref="VideoPlayerServiceNullOrEmptyUrlException">Thrown if videoUrl is null or empty</exception>
        /// <exception cref="VideoPlayerInvalidUrlException">Thrown if the video url doesn't exist and can't be played</exception>
        /// <exception cref="VideoPlayerUrlTimeoutException">Thrown when there is a timeout while determining if videoUrl exists</exception>
        /// <exception cref="VideoPlayerUrlGenericErrorException">Thrown when there is an error while determining if videoUrl exists</exception>
         public virtual async Task SetVideoUrl(string videoUrl)
         {
             CheckIfDisposed();
             
             // The URL is verified before any state changes. If verification throws, the currently
             // opened media and the playing flag stay as they were.
             videoUrl = await VerifyAndFormatUrl(videoUrl);

             // Cleared before opening the new media so that the Play guard does not ignore the
             // first Play for this video.
             _isPlaying = false;
             
             // autoPlay is false, so playback only starts through Play(). That way OnPlay and the
             // play callbacks always run.
             _videoPlayer.OpenMedia(MediaPathType.AbsolutePathOrURL, videoUrl, false);
             
             // Auto-play goes through Play(), so the same guard and callbacks apply as for a
             // manual call.
             if (_videoPlayerSettings.PlayOnVideoSet)
             {
                 Play();
             }
         }

        /// <summary>
        /// Used to verify and format the videoUrl passed into SetVideURL
        /// </summary>
        /// <param name="videoUrl"></param>
        /// <returns>The verified Url</returns>
        private async Task<string> VerifyAndFormatUrl(string videoUrl)
        {
            if (string.IsNullOrEmpty(videoUrl))
            {
                // Rejected before any network request is made.
                throw new VideoPlayerServiceNullOrEmptyUrlException(name);
            }
            
            try
            {
                videoUrl = UrlHelpers.EnsureUriFormatting(videoUrl);
                
                // The task stays pending until this existence check completes or throws.
                var urlExists = await UrlHelpers.UrlExists(videoUrl);
                
                if (!urlExists)
                {
                    throw new VideoPlayerInvalidUrlException(videoUrl, name);
                }

                return videoUrl;
            }
            catch (VideoPlayerInvalidUrlException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Timeouts are recognised only by this substring of the exception message. The
                // check is ordinal and case-sensitive, so "Timed Out" would fall through to the
                // generic error.
                if (e.Message.Contains(TimedOutErrorMessage))
                {
                    throw new VideoPlayerUrlTimeoutException(videoUrl, name);
                }
                
                throw new VideoPlayerUrlGenericErrorException(videoUrl, name, e);
            }
        }
        #endregion Setting Video URL

        #region Video Playback
        /// <summary>
        /// Plays the currently set video url
        /// </summary>
        public void Play()
        {
            CheckIfDisposed();
            
            // Play is a no-op while already playing, which prevents duplicate OnPlay and play
            // callbacks.
            if(_isPlaying)
            {
                return;
            }

            PlayVideoPlayer();
        }

        /// <summary>
        /// Stops the currently playing video
        /// </summary>
        public void Stop()
        {
            CheckIfDisposed();
            
            // Always raises the stopped callback, even if nothing was playing.
            StopVideoPlayer(true);
        }

        /// <summary>
        /// Used to handle the coroutine for smooth exiting of fullscreen mode
        /// Implementation intended for VR version of this, regular MR version won't implement anything
        /// </summary>
        /// <param name="showFullScreen">Bool to determine if we are entering or exiting fullscreen</param>
        /// <returns></returns>
        public virtual UniTask FullScreenToggle(bool showFullScreen)
        {
            CheckIfDisposed();
            // The base player has no fullscreen transition, so it completes immediately.
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Used to skip the currently playing video, this is mainly triggered by the Video player's skip button text
        /// </summary>
        public void Skip()
        {
            CheckIfDisposed();
            
            // Only raises the skipped callback. The MediaPlayer itself is neither stopped nor
            // paused here.
            InvokeOnSkippedEvent();
        }
        
        public void Pause()
        {
            CheckIfDisposed();
            
            // Pause is a no-op unless playing, so no pause callback fires after Stop, after a new
            // URL, or before the first Play.
            if(!_isPlaying)
            {
                return;
            }

            PauseVideoPlayer();
        }
        #endregion Video Playback
        
        #region Event Delegates
        
        #region OnPlayCallback
        /// <summary>
        /// Callback subscribers can listen to for play events
        /// </summary>
        /// <param name="callback">Callback to be added to listeners list</param>
        public void AddOnPlayCallback(Action<IVideoPlayer> callback)
        {
            CheckIfDisposed();
            
            if (callback == null)
            {
                return;
            }
            
            // Removing before adding keeps each callback registered at most once, so calling Add
            // twice with the same delegate still invokes it only once per event.
            _onPlay -= callback;
            _onPlay += callback;
        }
        
        /// <summary>
        /// Allows subscribers to unsubscribe from IVideoPlayer events
        /// </summary>
        /// <param name="callback">Callback to be removed from listeners list</param>
        public void RemoveOnPlayCallback(Action<IVideoPlayer> callback)
        {
            CheckIfDisposed();
            
            if (callback == null)
            {
                return;
            }

            _onPlay -= callback;
        }
        #endregion OnPlayCallback
        
        #region PausedCallback
        /// <summary>
        /// Callback subscribers can listen to for pause events
        /// </summary>
        /// <param name="callback">Callback to be added to listeners list</param>
        public void AddOnPausedCallback(Action<IVideoPlayer> callback)
        {
            CheckIfDisposed();
            
            if (callback == null)
            {
                return;
            }
            
            _onPause -= callback;
            _onPause += callback;
        }
        
        /// <summary>
        /// Allows subscribers to unsubscribe from IVideoPlayer events
        /// </summary>
        /// <param name="callback">Callback to be removed from listeners list</param>
        public void RemoveOnPausedCallback(Action<IVideoPlayer> callback)
        {
            CheckIfDisposed();
            
            if (callback == null)
            {
                return;
            }

            _onPause -= callback;
        }
        #endregion PausedCallback
        
        #region SkippedCallback
        /// <summary>
        /// Callback subscribers can listen to for skipped events
        /// </summary>
        /// <param name="callback">Callback to be added to listeners list</param>
        public void AddOnSkippedCallback(Action<IVideoPlayer> callback)
        {
            CheckIfDisposed();
            
            if (callback == null)
            {
                return;
            }
            
            _onSkipped -= callback;
            _onSkipped += callback;
        }
        
        /// <summary>
        /// Allows subscribers to unsubscribe from IVideoPlayer events
        /// </summary>
        /// <param name="callback">Callback to be removed from listeners list</param>
        public void RemoveOnSkippedCallback(Action<IVideoPlayer> callback)
        {
            CheckIfDisposed();
            
            if (callback == null)
            {
                return;
            }

            _onSkipped -= callback;
        }
        #endregion SkippedCallback

        #region StoppedCallback
        /// <summary>
        /// Callback subscribers can listen to for stopped events
        /// </summary>
        /// <param name="callback">Callback to be added to listeners list</param>
        public void AddOnStoppedCallback(Action<IVideoPlayer> callback)
        {
            CheckIfDisposed();
            
            if (callback == null)
            {
                return;
            }
            
            _onStopped -= callback;
            _onStopped += callback;
        }
        
        /// <summary>
        /// Allows subscribers to unsubscribe from IVideoPlayer events
        /// </summary>
        /// <param name="callback">Callback to be removed from listeners list</param>
        public void RemoveOnStoppedCallback(Action<IVideoPlayer> callback)
        {
            CheckIfDisposed();
            
            if (callback == null)
            {
                return;
            }

            _onStopped -= callback;
        }
        #endregion StoppedCallback
        
        #region CompletedCallback
        /// <summary>
        /// Callback subscribers can listen to for completed events
        /// </summary>
        /// <param name="callback">Callback to be added to listeners list</param>
        public void AddOnCompletedCallback(Action<IVideoPlayer> callback)
        {
            CheckIfDisposed();
            
            if (callback == null)
            {
                return;
            }
            
            _onCompleted -= callback;
            _onCompleted += callback;
        }
        
        /// <summary>
        /// Allows subscribers to unsubscribe from IVideoPlayer events
        /// </summary>
        /// <param name="callback">Callback to be removed from listeners list</param>
        public void RemoveOnCompletedCallback(Action<IVideoPlayer> callback)
        {
            CheckIfDisposed();
            
            if (callback == null)
            {
                return;
            }

            _onCompleted -= callback;
        }
        #endregion CompletedCallback

        #endregion Event Delegates
        #endregion IVideoPlayer Methods

        #region Protected
        #region Video Playback helper methods
        /// <summary>
        /// Plays the video and sets up appropriate info
        /// </summary>
        protected void PlayVideoPlayer()
        {
            // Derived classes get to prepare before the underlying player starts.
            OnPlay();
            
            _videoPlayer.Play();
            
            InvokeOnPlayEvent();
            
            // The flag is set only after the play callbacks have run. While they run, _isPlaying
            // is still false, so a Pause called from a play callback returns without pausing.
            _isPlaying = true;
        }
        
        /// <summary>
        /// Stops the video, rewinds it, invokes the OnStopped callback.
        /// </summary>
        protected virtual void StopVideoPlayer(bool invokeStopEvent)
        {
            _isPlaying = false;
            _isBuffering = false;
            
            // Rewinding before stopping means the next Play starts from the beginning of the
            // video.
            _videoPlayer.Rewind(true);
            _videoPlayer.Stop();

            if (invokeStopEvent)
            {
                InvokeOnStoppedEvent();
            }
        }

        /// <summary>
        /// Pauses the video on the player.
        /// </summary>
        protected virtual void PauseVideoPlayer()
        {
            // Cleared before the pause callbacks run, so subscribers already see this player as
            // not playing.
            _isPlaying = false;
            
            _videoPlayer.Pause();
            
            InvokeOnPauseEvent();
        }
        #endregion Video Playback helper methods
        
        #region Spinner Methods
        /// <summary>
        /// Used to handle rotation of the BufferCanavs spinner image
        /// </summary>
        protected abstract void ShowBufferImpl(bool show);
        #endregion Spinner Methods
        
        #region Events related
        
        /// <summary>
        /// Allows derived classes to do thing related to playing a video on start
        /// </summary>
        protected abstract void OnPlay();
        
        /// <summary>
        /// Triggers the OnPlay callback event.
        /// </summary>
        protected void InvokeOnPlayEvent()
        {
            _onPlay?.Invoke(this);
        }

        /// <summary>
        /// Triggers the OnPause callback event.
        /// </summary>
        protected void InvokeOnPauseEvent()
        {
            _onPause?.Invoke(this);
        }

        /// <summary>
        /// Triggers the OnSkipped callback event.
        /// </summary>
        protected void InvokeOnSkippedEvent()
        {
            _onSkipped?.Invoke(this);
        }

        /// <summary>
        /// Triggers the OnStopped callback event.
        /// </summary>
        protected void InvokeOnStoppedEvent()
        {
            _onStopped?.Invoke(this);
        }

        /// <summary>
        /// Triggers the OnCompleted callback event.
        /// </summary>
        protected void InvokeOnCompleteEvent()
        {
            _onCompleted?.Invoke(this);
        }

        /// <summary>
        /// Called when a user has asked to skip video playback with the X button.
        /// </summary>
        protected virtual void OnSkipButtonPressed()
        {
            // Same notification as Skip but without the disposed check.
            InvokeOnSkippedEvent();
        }
        #endregion Related Events
        #endregion Protected

        #region IDisposable Pattern Implementation
        /// <summary>
        /// Dispose pattern implementation, calls this.Dispose(true);
        /// </summary>
        public void Dispose()
        {
            // Repeated Dispose calls are no-ops.
            if (Disposed)
            {
                return;
            }

            Dispose(true);
            
            // This object will be cleaned up by the Dispose method. Therefore, you should call GC.SupressFinalized to
            // take this object off the finalization queue and prevent finalization code for this object from executing a second time.
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Dispose pattern implementation, destroys this component's game object when disposing
        /// and marks this component as Disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Destroy is called only on the explicit Dispose path. The finalizer runs on the
                // garbage collector's thread, where Unity object APIs must not be used, so it only
                // sets the flag.
                Destroy(gameObject);
            }
            
            // Unity's Destroy takes effect at the end of the frame. The GameObject can therefore
            // still exist briefly, but every guarded member throws from this point on.
            Disposed = true;
        }

        ~VideoPlayerBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Helper method used by this component to check if this component has been Disposed
        /// </summary>
        /// <exception cref="ObjectDisposedException">If this component has been Disposed</exception>
        protected void CheckIfDisposed()
        {
            if(Disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }
        #endregion IDisposable Pattern Implementation
    }
}
