using System;

namespace CYDAVIK.ActivityRemoteLoader.Loader.Exceptions
{
    /// <summary>
    ///     Exception thrown when there is a problem with calculating local stars for an activity
    /// </summary>
    public class LocalStarCalculationException : Exception
    {
        /// <summary>
        ///     Str for the error to log when calculating stars locally, and falling back to 3<p/>
        ///     {0} == Original Exception Message / Error
        /// </summary>
        private const string ExceptionMessage =
            "There was a problem calculating stars. Setting to 3 \nOriginal Error: \n{0}";
        
        /// <summary>
        /// Keeps only the message of the original exception, not the exception itself or its stack
        /// trace.
        /// </summary>
        public LocalStarCalculationException(Exception originalException) : base(string.Format(ExceptionMessage, originalException.Message))
        {
        }
    }
}
