using System;

namespace CYDAVIK.ActivityRemoteLoader.Loader.Exceptions
{
    /// <summary>
    ///     Exception thrown when loading an activity's state configuration fails
    /// </summary>
    public class LoadingActivityStateConfigurationException : Exception
    {
        /// <summary>
        ///     Str for the exception message to throw / log <p/>
        ///     {0} == Addressable
        /// </summary>
        private const string ExceptionMessage =
            "There was a problem when loading the activity configuration {0}, make sure the template's unity package is included";
        
        /// <summary>
        /// The message names the addressable key that failed to load.
        /// </summary>
        public LoadingActivityStateConfigurationException(string addressable) : base(string.Format(ExceptionMessage, addressable))
        {
        }
    }
}
