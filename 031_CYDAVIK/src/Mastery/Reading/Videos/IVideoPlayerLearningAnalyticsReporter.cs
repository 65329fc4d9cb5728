using UnityEngine;

#nullable enable

namespace CYDAVIK.Mastery.Reading.Videos
{
    /// <summary>
    /// Reporting callbacks used by Default implemenation to track analitics about the video being played
    /// </summary>
    public interface IVideoPlayerLearningAnalyticsReporter
    {
        /// <summary>
        /// Start of video processing callback. This is behavior that is expected when a file is loiaded and ready to play
        /// </summary>
        /// <param name="videoTimeTotal">Length of video in seconds</param>
        /// <param name="videoName">Name of video to be played</param>
        /// <param name="videoUrl">Location of video to be played</param>
        void LogStartVideo(long videoTimeTotal, string videoName, string videoUrl = "");
        
        /// <summary>
        /// End of video processing callback. This is behavior that is expected when a file is complete.
        /// </summary>
        /// <param name="videoTimeElapsed">Length of video in seconds before skipping</param>
        /// <param name="videoTimeTotal">Length of video in seconds</param>
        /// <param name="videoName">Name of video to be played</param>
        void LogEndVideo(long videoTimeElapsed,long videoTimeTotal, string videoName);
        
        /// <summary>
        /// Video can be clicked on or tapped on callback. This is behavior that is expected when a user/student presses on the screen of a player while a video is being played.
        /// </summary>
        /// <param name="position">Position on the screen where the particular tap or click took place</param>
        /// <param name="isInteractable">A state of whether or not the object being tapped or clicked is interactable or not</param>
        /// <param name="objectName">Name of the object being tapped or clicked on</param>
        void LogTap(Vector2 position, bool isInteractable, string objectName);

        /// <summary>
        /// Video can be paused. This is behavior that is expected when a user/student pause the video while a video is being played.
        /// </summary>
        /// <param name="videoTimeElapsed">Length of video in milliseconds before pausing</param>
        void LogSystemEventVideoPause(long videoTimeElapsed);

        /// <summary>
        /// Video can be unpaused. This is behavior that is expected when a user/student resumes the video while a video is being played.
        /// </summary>
        /// <param name="videoTimeElapsed">Length of video in milliseconds before unpausing</param>
        void LogSystemEventVideoUnPause(long videoTimeElapsed);

        /// <summary>
        /// Video can be skipped to skip to the end of a video before it completes. This is behavior that is expected when a user/student skips the video while a video is being played.
        /// </summary>
        /// <param name="videoTimeElapsed">Length of video in milliseconds before skipping</param>
        void LogSystemEventVideoSkip(long videoTimeElapsed);

    }
}
