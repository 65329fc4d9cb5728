// Stand-in for RenderHeads AVPro Video (MediaPlayer): an opened media "plays" for its length (a URL counts as a
// 1-second placeholder video) in frame-loop time and raises FinishedPlaying; opening raises the buffering events.
using UnityEngine;
using UnityEngine.Events;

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

    public class MediaPlayer : MonoBehaviour
    {
        private const double PlaceholderLength = 1;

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
            _time = 0;
            _playing = false;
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
        }

        public void Pause()
        {
            _playing = false;
        }

        public void Stop()
        {
            _playing = false;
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
            _time += Time.deltaTime;
            if (_time >= PlaceholderLength)
            {
                _playing = false;
                _events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
            }
        }
    }
}
