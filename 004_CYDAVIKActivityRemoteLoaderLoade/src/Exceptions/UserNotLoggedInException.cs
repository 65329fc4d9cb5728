using System;

namespace CYDAVIK.ActivityRemoteLoader.Loader.Exceptions
{
    /// <summary>
    ///     Exception thrown when the IUserSession is null
    /// </summary>
    public class UserNotLoggedInException : Exception
    {
        /// <summary>
        ///     Str for the exception message to throw / log
        /// </summary>
        private const string ExceptionMessage =
            "The IUserSession is not defined, please make sure to login first";

        /// <summary>
        /// Takes no arguments; the message is always the same.
        /// </summary>
        public UserNotLoggedInException() : base(ExceptionMessage)
        {
        }
    }
}
