/*
 * Defines three exception types that derive directly from Exception and add no members of their
 * own, so callers can catch session-continuation, sub-account creation and sub-account enumeration
 * failures separately.
 */
using System;
using System.Runtime.Serialization;

namespace CYDAVIK.SessionServices.V1.Exceptions
{
    public class ContinueSessionException : Exception
    {
        public ContinueSessionException()
        {
        }

        public ContinueSessionException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the caught error as InnerException, so wrapping a lower-level failure preserves
        /// its own stack trace.
        /// </summary>
        public ContinueSessionException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Hands serialized state to Exception's constructor, which restores the message and inner
        /// exception from it.
        /// </summary>
        protected ContinueSessionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    public class SubAccountCreationException : Exception
    {
        public SubAccountCreationException()
        {
        }

        public SubAccountCreationException(string message) : base(message)
        {
        }

        public SubAccountCreationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Same serialization path as the session exception above.
        /// </summary>
        protected SubAccountCreationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    public class SubAccountEnumerateException : Exception
    {
        public SubAccountEnumerateException()
        {
        }

        public SubAccountEnumerateException(string message) : base(message)
        {
        }

        public SubAccountEnumerateException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Same serialization path as the other two types.
        /// </summary>
        protected SubAccountEnumerateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
