using System;

namespace CYDAVIK.ActivityRemoteLoader.Loader.Exceptions
{
    /// <summary>
    ///     Exception thrown when the Activity Settings for an activity are null
    /// </summary>
    public class InvalidActivitySettingsException : Exception
    {
        /// <summary>
        ///     Str for the exception message to throw / log <p/>
        ///     {0} == CID
        /// </summary>
        private const string ExceptionMessage =
            "The Activity Settings for cid <color=lime>{0}</color> are null, or have a null/empty ActivityConfigurationAddressableKey. Please double check the forms for cid <color=lime>{0}</color>, and try again.";

        /// <summary>
        /// The CID appears twice in the message; both places use format argument {0}.
        /// </summary>
        public InvalidActivitySettingsException(string cid) : base(string.Format(ExceptionMessage, cid))
        {
        }
    }
}
