// Stand-in for UnityEngine.Video: a VideoPlayer prepares on the next frame and plays for its clip's length (a URL
// counts as a 1-second placeholder video) in frame-loop time, then raises loopPointReached.
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1
    }

    public sealed class VideoClip : Object
    {
        // Seconds; the asset store's placeholder sets it from `{"length": n}`.
        internal double _length = 1;
    }

    public sealed class VideoPlayer : Behaviour
    {
        private const double FrameRate = 30;
        private int _generation;
        private bool _preparing;
        private bool _playWhenPrepared;

        public delegate void EventHandler(VideoPlayer source);

        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event FrameReadyEventHandler frameReady;
        /// <summary>
        /// Nothing in this stub ever raises errorReceived, unlike Unity, which raises it when a
        /// clip or URL cannot be played.
        /// </summary>
        public event ErrorEventHandler errorReceived;

        public VideoSource source { get; set; }
        public VideoClip clip { get; set; }
        public string url { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool sendFrameReadyEvents { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double time { get; set; }

        public Texture texture
        {
            get { return isPrepared ? targetTexture : null; }
        }

        public double length
        {
            get
            {
                if (source == VideoSource.Url)
                {
                    return string.IsNullOrEmpty(url) ? 0 : 1;
                }
                return clip != null ? clip._length : 0;
            }
        }

        /// <summary>
        /// Frames count at a fixed 30 per second here, so frame 45 is time 1.5; Unity counts by the
        /// video's own frame rate.
        /// </summary>
        public long frame
        {
            get { return (long)(time * FrameRate); }
            set { time = value / FrameRate; }
        }

        public void Prepare()
        {
            if (isPrepared || _preparing)
            {
                return;
            }
            _preparing = true;
            int generation = ++_generation;
            int startFrame = Time.frameCount;
            PackageLoop.Add(() =>
            {
                if (generation != _generation || _destroyed)
                {
                    return true;
                }
                if (Time.frameCount <= startFrame)
                {
                    return false;
                }
                _preparing = false;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
                if (sendFrameReadyEvents && generation == _generation)
                {
                    frameReady?.Invoke(this, frame);
                }
                if (_playWhenPrepared && generation == _generation)
                {
                    _playWhenPrepared = false;
                    Play();
                }
                return true;
            });
        }

        public void Play()
        {
            if (!isPrepared)
            {
                _playWhenPrepared = true;
                Prepare();
                return;
            }
            if (isPlaying)
            {
                return;
            }
            isPlaying = true;
            int generation = ++_generation;
            PackageLoop.Add(() => Step(generation));
        }

        public void Pause()
        {
            _playWhenPrepared = false;
            if (isPlaying)
            {
                isPlaying = false;
                _generation++;
            }
        }

        public void Stop()
        {
            _generation++;
            _playWhenPrepared = false;
            _preparing = false;
            isPlaying = false;
            isPrepared = false;
            time = 0;
        }

        private bool Step(int generation)
        {
            if (generation != _generation || _destroyed)
            {
                return true;
            }
            if (!isActiveAndEnabled)
            {
                return false;
            }
            time += Time.deltaTime;
            if (time < length)
            {
                if (sendFrameReadyEvents)
                {
                    frameReady?.Invoke(this, frame);
                }
                return false;
            }
            // Playback stops here with time held at length; the stub has no isLooping, so it never
            // wraps back to the start as a looping Unity player does.
            time = length;
            isPlaying = false;
            _generation++;
            loopPointReached?.Invoke(this);
            return true;
        }
    }
}
