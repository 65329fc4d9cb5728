using System;

namespace CYDAVIK.VideoPlayerService.Exceptions
{
    /// <summary>
    /// Exception used when a video player plays but a video was unset
    /// </summary>
    public class VideoPlayerServiceUnsetVideoException : Exception
    {
        /// <summary>
        /// Exception used when a video player plays but a video was unset
        /// </summary>
        public VideoPlayerServiceUnsetVideoException() : base(_message)
        {
        }

        /// <summary>
        /// Messages are constants filled in at construction, so each exception reads the same
        /// wherever it is thrown.
        /// </summary>
        private const string _message = "A Video Player was attempted to be played before a video url or clip was set";
    }

    /// <summary>
    /// Exception used when a video player sets a null or empty video url/does not exist
    /// </summary>
    public class VideoPlayerServiceNullOrEmptyUrlException : Exception
    {
        /// <summary>
        /// Exception used when a video player sets a null or empty video url/does not exist
        /// </summary>
        public VideoPlayerServiceNullOrEmptyUrlException(string videoPlayerName) : base(string.Format(_message, videoPlayerName))
        {
        }

        /// <summary>
        /// {0} is the player name; the color tags are Unity rich text and show up as plain text in
        /// logs without rich text.
        /// </summary>
        private const string _message = "A null or empty video url was set to a Video Player (<color=lime>{0}</color>)";
    }

    /// <summary>
    /// Exception used when the video url passed in is invalid
    /// </summary>
    public class VideoPlayerInvalidUrlException : Exception
    {
        /// <summary>
        /// Exception used when a video player sets a null or empty video url/does not exist
        /// </summary>
        public VideoPlayerInvalidUrlException(string videoUrl, string videoPlayerName) : base(string.Format(_message, videoUrl, videoPlayerName))
        {
        }

        /// <summary>
        /// The two parts join into one sentence; {0} is the url and {1} is the player name.
        /// </summary>
        private const string _message = "An invalid video url (<color=lime>{0}</color>) was set to a Video Player (<color=lime>{1}</color>)."
        + " Double check that the url is valid and works.";
    }

    /// <summary>
    /// Exception used when a video player sets a null video clip
    /// </summary>
    public class VideoPlayerServiceNullClipException : Exception
    {
        /// <summary>
        /// Exception used when a video player sets a null video clip
        /// </summary>
        public VideoPlayerServiceNullClipException(string videoPlayerName) : base(string.Format(_message, videoPlayerName))
        {
        }

        /// <summary>
        /// {0} is the player name given to the constructor.
        /// </summary>
        private const string _message = "A null video clip was set to a Video Player (<color=lime>{0}</color>). Please ensure that you don't pass a null clip";
    }

    /// <summary>
    /// Exception used when a timeout occurs verifying a clip
    /// </summary>
    public class VideoPlayerUrlTimeoutException : Exception
    {
        /// <summary>
        /// Exception used when a timeout occurs verifying a clip
        /// </summary>
        public VideoPlayerUrlTimeoutException(string videoUrl, string videoPlayerName) : base(string.Format(_message, videoUrl, videoPlayerName))
        {
        }

        /// <summary>
        /// {0} is the url and {1} is the player name.
        /// </summary>
        private const string _message = "A timeout occured when verifyting the video url <color=lime>{0}</color> for Video Player <color=lime>{1}</color>."
        + " Please check your internet and try again";
    }

    /// <summary>
    /// Exception used when a generic error occurs verifying the video url
    /// </summary>
    public class VideoPlayerUrlGenericErrorException : Exception
    {
        /// <summary>
        /// Exception used when a generic error occurs verifying the video url
        /// </summary>
        public VideoPlayerUrlGenericErrorException(string videoUrl, string videoPlayerName, Exception originalException) : base(string.Format(_message, videoUrl, videoPlayerName, originalException.Message))
        {
        }

        /// <summary>
        /// {2} takes only the original exception's Message, so its stack trace and type are not
        /// kept.
        /// </summary>
        private const string _message = "There was an issue with the video url <color=lime>{0}</color> for Video Player <color=lime>{1}</color>."
            + " Double check that the url is valid and works.\n\n" +
            "Original exception:\n" +
            "{2}";
    }

    /// <summary>
    /// Exception used when a null/empty string is passed in as the load spinner addressable key for the factory
    /// </summary>
    public class VideoPlayerNullOrEmptyLoadSpinnerAddressableKeyException : Exception
    {
        /// <summary>
        /// Exception used when a null/empty string is passed in as the load spinner addressable key for the factory
        /// </summary>
        public VideoPlayerNullOrEmptyLoadSpinnerAddressableKeyException() : base(string.Format(_message))
        {
        }

        /// <summary>
        /// This message has no placeholders, so string.Format returns it unchanged.
        /// </summary>
        private const string _message = "There was a null or empty string passed into the VideoPlayerFactory for the load spinner addressable key";
    }

    /// <summary>
    /// Exception used when an error occurs trying to load the addressable load spinner for the video player
    /// </summary>
    public class VideoPlayerLoadSpinnerLoadException : Exception
    {
        /// <summary>
        /// Exception used when an error occurs trying to load the addressable load spinner for the video player
        /// </summary>
        public VideoPlayerLoadSpinnerLoadException(string addressableKey, Exception originalException) : base(string.Format(_message, addressableKey, originalException.Message))
        {
        }

        /// <summary>
        /// {0} is the addressable key and {1} is the original message; the inner exception itself
        /// is not passed to the base.
        /// </summary>
        private const string _message = "There was an issue loading addressable key for the load spinner (<color=lime>{0}</color>) for the VideoPlayerFactory" +
            "\n\nOriginalException:\n" +
            "{1}";
    }

    /// <summary>
    /// Exception used when the video player component is null on one of the video player prefabs
    /// </summary>
    public class VideoPlayerMissingVideoPlayerComponentException : Exception
    {
        /// <summary>
        /// Exception used when the video player component is null on one of the video player prefabs
        /// </summary>
        public VideoPlayerMissingVideoPlayerComponentException() : base(string.Format(_message))
        {
        }

        /// <summary>
        /// This has no placeholders; the text points to the packaged prefab as the source of the
        /// error.
        /// </summary>
        private const string _message = "The VideoPlayer object was null when initializing the VideoPlayerPrepareHelper. "
            + "This is an issue with the prefab, in the VideoPlayerService package, and shouldn't happen live.";
    }
}
