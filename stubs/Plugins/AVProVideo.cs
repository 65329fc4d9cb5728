// Stand-in for RenderHeads AVPro Video (MediaPlayer, DisplayUGUI): an opened media "plays" for its length (a URL
// counts as a 1-second placeholder video) in frame-loop time and raises FinishedPlaying; opening raises the buffering
// events, and after buffering it has its meta data and a first frame.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RenderHeads.Media.AVProVideo
{
    public enum MediaPathType
    {
        AbsolutePathOrURL
    }

    public enum ErrorCode
    {
        None,
        LoadFailed
    }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            Error,
            FinishedPlaying,
            Stalled,
            Unstalled,
            StartedBuffering,
            FinishedBuffering
        }
    }

    public interface IMediaControl
    {
        bool HasMetaData();
        bool CanPlay();
        bool IsPaused();
        double GetCurrentTime();
        void SeekFast(double time);
    }

    public interface IMediaInfo
    {
        double GetDuration();
    }

    public interface ITextureProducer
    {
        int GetTextureCount();
    }

    public class MediaPath
    {
        public MediaPath(string path, MediaPathType pathType)
        {
            Path = path;
            PathType = pathType;
        }

        public string Path { get; private set; }
        public MediaPathType PathType { get; private set; }
    }

    public class DisplayUGUI : MaskableGraphic
    {
        /// <summary>
        /// Nothing here reads the player to show its frames, unlike AVPro Video's DisplayUGUI,
        /// which draws the player's current video texture.
        /// </summary>
        public MediaPlayer CurrentMediaPlayer { get; set; }
        public Texture DefaultTexture { get; set; }
        public bool NoDefaultDisplay { get; set; } = true;
        public ScaleMode ScaleMode { get; set; } = ScaleMode.ScaleToFit;
    }

    public class MediaPlayer : MonoBehaviour, IMediaControl, IMediaInfo, ITextureProducer
    {
        private const double PlaceholderLength = 1;

        public class OptionsApple
        {
            public enum TextureFormat
            {
                BGRA,
                YCbCr420
            }

            public TextureFormat textureFormat = TextureFormat.BGRA;
        }

        private readonly OptionsApple _optionsIOS = new OptionsApple();
        private bool _paused;

        public OptionsApple PlatformOptionsIOS
        {
            get { return _optionsIOS; }
        }

        public IMediaControl Control
        {
            get { return this; }
        }

        public IMediaInfo Info
        {
            get { return this; }
        }

        public ITextureProducer TextureProducer
        {
            get { return this; }
        }

        public MediaPath MediaPath { get; private set; } = new MediaPath(string.Empty, MediaPathType.AbsolutePathOrURL);

        private bool IsOpened
        {
            get { return !string.IsNullOrEmpty(_path) && !_buffering; }
        }

        bool IMediaControl.HasMetaData()
        {
            return IsOpened;
        }

        bool IMediaControl.CanPlay()
        {
            return IsOpened;
        }

        bool IMediaControl.IsPaused()
        {
            return _paused;
        }

        double IMediaControl.GetCurrentTime()
        {
            return _time;
        }

        void IMediaControl.SeekFast(double time)
        {
            _time = time;
        }

        double IMediaInfo.GetDuration()
        {
            // Every non-empty path gives the same one-second length here, unlike AVPro Video,
            // which reports the opened media's own duration.
            return string.IsNullOrEmpty(_path) ? 0 : PlaceholderLength;
        }

        int ITextureProducer.GetTextureCount()
        {
            // One texture whenever opened, even with the iOS texture format set to YCbCr420, where
            // AVPro Video on Apple platforms gives two.
            return IsOpened ? 1 : 0;
        }

        private readonly MediaPlayerEvent _events = new MediaPlayerEvent();
        private string _path;
        private bool _buffering;
        private bool _playing;
        private double _time;

        public MediaPlayerEvent Events
        {
            get { return _events; }
        }

        public bool OpenMedia(MediaPathType pathType, string path, bool autoPlay = true)
        {
            _path = path;
            MediaPath = new MediaPath(path, pathType);
            _time = 0;
            _playing = false;
            _paused = false;
            if (string.IsNullOrEmpty(path))
            {
                _events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
                return false;
            }
            // Buffering ends on the next frame.
            _buffering = true;
            _events.Invoke(this, MediaPlayerEvent.EventType.StartedBuffering, ErrorCode.None);
            if (autoPlay)
            {
                Play();
            }
            return true;
        }

        public void Play()
        {
            if (string.IsNullOrEmpty(_path))
            {
                _events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
                return;
            }
            _playing = true;
            _paused = false;
        }

        public void Pause()
        {
            _paused = _playing;
            _playing = false;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        public void Rewind(bool pause)
        {
            _time = 0;
            if (pause)
            {
                _playing = false;
            }
        }

        private void Update()
        {
            if (_buffering)
            {
                _buffering = false;
                _events.Invoke(this, MediaPlayerEvent.EventType.FinishedBuffering, ErrorCode.None);
                return;
            }
            if (!_playing)
            {
                return;
            }
            // The clock advances by scaled frame time with nothing decoded, unlike AVPro Video,
            // whose time follows the media's actual playback.
            _time += Time.deltaTime;
            if (_time >= PlaceholderLength)
            {
                _playing = false;
                _events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
            }
        }
    }
}
