using System;
using Cysharp.Threading.Tasks;
using System.Threading.Tasks;

namespace CYDAVIK.VideoPlayerService.VideoPlayers
{
    public interface IVideoPlayer : IDisposable
    {
        public bool Interactable { get; set; }

        public bool Disposed { get; }

        public Task SetVideoUrl(string videoUrl);

        public void Play();

        public void Pause();

        public void Stop();

        public UniTask FullScreenToggle(bool showFullScreen);

        public void Skip();

        public void AddOnPlayCallback(Action<IVideoPlayer> callback);

        public void RemoveOnPlayCallback(Action<IVideoPlayer> callback);

        public void AddOnPausedCallback(Action<IVideoPlayer> callback);

        public void RemoveOnPausedCallback(Action<IVideoPlayer> callback);

        public void AddOnSkippedCallback(Action<IVideoPlayer> callback);

        public void RemoveOnSkippedCallback(Action<IVideoPlayer> callback);

        public void AddOnStoppedCallback(Action<IVideoPlayer> callback);

        public void RemoveOnStoppedCallback(Action<IVideoPlayer> callback);

        public void AddOnCompletedCallback(Action<IVideoPlayer> callback);

        public void RemoveOnCompletedCallback(Action<IVideoPlayer> callback);
    }
}
