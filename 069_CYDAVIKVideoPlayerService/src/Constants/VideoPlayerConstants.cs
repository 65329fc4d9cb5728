namespace CYDAVIK.VideoPlayerService.Constants
{
    internal  class VideoPlayerConstants
    {
        public const string FullScreenVideoPlayerAddressableKey = "FullScreenVideoPlayerPrefab";
        
        public const string EmbeddedVideoPlayerAddressableKey = "EmbeddedVideoPlayerPrefab";

    }
}
