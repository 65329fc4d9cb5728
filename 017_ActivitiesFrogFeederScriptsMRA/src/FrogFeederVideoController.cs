/*
 * Wraps one full-screen video player from the factory. Initialize creates it hidden and registers
 * completion and skip callbacks. Each callback sends a video analytics event, makes the player
 * non-interactable and raises OnReturnFromVideo. SetVideoUrl loads a URL and records it only on
 * success; a failed load is logged and also raises OnReturnFromVideo. PlayVideo loads the URL if
 * it differs from the recorded one, then shows the player, sends start analytics and plays.
 */
using System;
using CYDAVIK.VideoPlayerService.Data;
using CYDAVIK.VideoPlayerService.Factories;
using CYDAVIK.VideoPlayerService.VideoPlayers;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Activities.FrogFeeder.Scripts.MRA
{
    public class FrogFeederVideoController : MonoBehaviour
    {
        public event Action OnReturnFromVideo;
        
        [SerializeField] private Transform _videoPlayerTransform;
        
        private CYDAVIK.MasteryAnalyticsService.Video.IVideoAnalyticsService _videoAnalyticsService;
        
        private VideoPlayerFactory _videoPlayerFactory;
        private IVideoPlayer _videoPlayer;
        private string _videoUrl;
        /// <summary>
        /// This is the cancel reason sent with the analytics event when the player skips the video.
        /// </summary>
        private const string _videoSkipCancelReason = "player_skip";
        
        public async UniTask Initialize(VideoPlayerFactory videoPlayerFactory, CYDAVIK.MasteryAnalyticsService.Video.IVideoAnalyticsService videoAnalyticsService)
        {
            _videoPlayerFactory = videoPlayerFactory;
            _videoAnalyticsService = videoAnalyticsService;
            
            await CreateVideoPlayer();

            HideVideoPlayer();
            AddCallbacksToVideoPlayer();
        }

        private void OnDestroy()
        {
            // Clears all subscribers when the object is destroyed.
            OnReturnFromVideo = null;
        }

        private void AddCallbacksToVideoPlayer()
        {
            _videoPlayer.AddOnCompletedCallback(VideoComplete);
            _videoPlayer.AddOnSkippedCallback(VideoSkipped);
        }

        private void VideoComplete(IVideoPlayer videoPlayer)
        {
            _videoAnalyticsService.DispatchVideoCompleteEvent();
            ReturnFromVideo();
        }
        
        private void VideoSkipped(IVideoPlayer videoPlayer)
        {
            _videoAnalyticsService.DispatchVideoCancelEvent(0, _videoSkipCancelReason);
            ReturnFromVideo();
        }

        private void ReturnFromVideo()
        {
            _videoPlayer.Interactable = false;
            OnReturnFromVideo?.Invoke();
        }

        public void HideVideoPlayer()
        {
            _videoPlayer.Interactable = false;
            _videoPlayer.FullScreenToggle(false);
        }

        public async UniTask PlayVideo(string videoUrl)
        {
            // A URL differs from the recorded one when it has not been loaded yet. After loading,
            // the URL is checked again because a failed SetVideoUrl leaves _videoUrl unchanged.
            // For example, with null recorded and "a.mp4" requested, a load that throws keeps
            // null, so the method returns without playing.
            if (_videoUrl != videoUrl)
            {
                await SetVideoUrl(videoUrl);
                if (_videoUrl != videoUrl) return;
            }
            
            _videoPlayer.FullScreenToggle(true);
            _videoPlayer.Interactable = true;
            
            // The file name without its extension is used for both name arguments, so
            // ".../intro.mp4" gives "intro".
            var videoFileName = System.IO.Path.GetFileNameWithoutExtension(videoUrl);
            _videoAnalyticsService.DispatchVideoStartAnalyticsEvent(videoFileName, videoFileName, videoUrl, 0);
            
            _videoPlayer.Play();
        }

        public async UniTask SetVideoUrl(string videoUrl)
        {
            try
            {
                // The player is switched to full screen during the load and back off afterwards,
                // on both the success and the failure path.
                _videoPlayer.FullScreenToggle(true);
                
                await _videoPlayer.SetVideoUrl(videoUrl);
                
                _videoPlayer.FullScreenToggle(false);
                
                // The URL is recorded only after a successful load, which lets PlayVideo skip
                // reloading the same URL.
                _videoUrl = videoUrl;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                _videoPlayer.FullScreenToggle(false);
                ReturnFromVideo();
            }
        }
        
        private async UniTask CreateVideoPlayer()
        {
            var videoPlayer = await _videoPlayerFactory.CreateFullScreenVideoPlayer(DefaultVideoPlayerSettings(), _videoPlayerTransform);
            _videoPlayer = videoPlayer;
        }

        private static VideoPlayerSettings DefaultVideoPlayerSettings()
        {
            // With PlayOnVideoSet false, setting a URL does not start playback; the Play call in
            // PlayVideo starts it. The skip button enables the VideoSkipped path.
            return new VideoPlayerSettings()
            {
                HasSkipButton = true,
                CanPauseByTapping = true,
                PlayOnVideoSet = false
            };
        }
    }
}
