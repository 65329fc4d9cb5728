using System;
using CYDAVIK.TemplatesBookPlayer.Data;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.UI;
using UnityEngine.Video;
using Zenject;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class FloatingVideo : PageFeature
    {
        [SerializeField]
        private VideoPlayer _videoPlayer;
        [Header("Filled at Build Time")]
        [SerializeField]
        private string _videoPath;
        [SerializeField]
        private RawImage _rawImage;
        private RenderTexture _renderTexture;
        private bool _thumbnailObtained;
        private bool _thumbnailFailed;
        private bool _wasPlaying;
        private bool _play;
        private BookSettingsContainer _bookSettingsContainer;
        
        [Inject]
        private void InjectDependencies(BookSettingsContainer bookSettingsContainer)
        {
            _bookSettingsContainer = bookSettingsContainer;
        }

        public override async UniTask Initialize()
        {
            GetComponent<RectTransform>().pivot = new Vector2(0, 1);
            _play = false;
            _renderTexture = CreateNewRenderTexture();
            _videoPlayer.targetTexture = _renderTexture;
            _rawImage.texture = _renderTexture;
            _videoPlayer.source = VideoSource.Url;
            var uri = _bookSettingsContainer.BookSettings.GetVideoURL(_videoPath);
            _videoPlayer.url = uri;
            
#if UNITY_STANDALONE || UNITY_WEBGL
            if (!_videoPlayer.isPrepared)
            {
                _videoPlayer.Stop();
                _videoPlayer.prepareCompleted += OnPrepareCompleted;
                _videoPlayer.frameReady += GrabThumbnail;
                _thumbnailFailed = false;
                _videoPlayer.errorReceived += OnVideoError;
                _videoPlayer.sendFrameReadyEvents = true;
                _videoPlayer.Prepare();

                while (!_thumbnailObtained && !_thumbnailFailed)
                {
                    await UniTask.Yield();
                }
            }
#endif
        }

        private RenderTexture CreateNewRenderTexture()
        {
            const int width = 730, height = 670;
            RenderTexture rt = new RenderTexture(width, height, 0, GraphicsFormat.R8G8B8A8_UNorm)
            {
                name = "Floating Video Texture Instance"
            };
            rt.Create();
            return rt;

        }

        /// <summary>
        /// Grab a single frame from the video, to be shown when the page <br/>
        /// first displays. The video cannot be DISPLAYED, however, until the sequence plays.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="frameIdx"></param>
        private void GrabThumbnail(VideoPlayer source, long frameIdx)
        {
            _videoPlayer.prepareCompleted -= OnPrepareCompleted;
            _videoPlayer.frameReady -= this.GrabThumbnail;
            _videoPlayer.errorReceived -= OnVideoError;
            source.frame = frameIdx+1;
            Graphics.Blit(source.texture, _renderTexture);
            _thumbnailObtained = true;
        }

        private void OnVideoError(VideoPlayer source, string message)
        {
            _videoPlayer.errorReceived -= OnVideoError;
            _videoPlayer.prepareCompleted -= OnPrepareCompleted;
            _videoPlayer.frameReady -= this.GrabThumbnail;
            _thumbnailFailed = true;
        }

        private void OnPrepareCompleted(VideoPlayer source)
        {
            if (_play)
            {
                _videoPlayer.Play();
            }
            else
            {
                //If canceled, stay on first frame.
                _videoPlayer.Stop();
            }
        }

        #region PAGE_TASK
        public override async UniTask StartTask()
        {
            base.StartTask();
            _play = true;
            if (_videoPlayer.isPrepared)
            {
                _videoPlayer.Play();    
            }
        }

        public override void Pause()
        {
            base.Pause();
            if (_videoPlayer.isPlaying)
            {
                _wasPlaying = true;
                _videoPlayer.Pause();
            }
        }

        public override void Resume()
        {
            base.Resume();
            if (_wasPlaying)
            {
                _wasPlaying = false;
                _videoPlayer.Play();
            }
        }

        private void CleanUpVideo()
        {
            //Clear RenderTextures and color data.
            _videoPlayer.clip = null;
            _videoPlayer.targetTexture.Release();
        }

        /// <summary>
        /// Cleanup object memory
        /// </summary>
        public override void Dispose()
        {
            //Cleans object memory only.
            CleanUpVideo();
            base.Dispose();
        }
        #endregion
    }
}
