/*
 * Exception for a sequence key that is not bound to the activity transition service, with that key
 * written into its message.
 */
using System;

namespace CYDAVIK.TemplatesCommon.Api.Exceptions
{
    public class ActivityTransitionServiceMissingKeyException : Exception
    {
        /// <summary>
        /// string.Format fills {0} with the constructor's key, so for key intro the message begins
        /// "SequenceKey intro not bound".
        /// </summary>
        private const string ExceptionMessage = "SequenceKey {0} not bound to the " +
                                                 "ActivityTransitionService." +
                                                 " Did you run init?";

        public ActivityTransitionServiceMissingKeyException(string sequenceKey) : base(
            string.Format(ExceptionMessage, sequenceKey))
        {
        }
    }
}
