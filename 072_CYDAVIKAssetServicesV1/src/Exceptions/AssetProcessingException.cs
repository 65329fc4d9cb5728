/*
 * Exception that records the Uri of an asset whose processing failed, along with the usual message
 * and inner exception.
 */
using System;

namespace CYDAVIK.AssetServices.V1.Exceptions
{
    public class AssetProcessingException : Exception
    {
        public Uri Uri { get; set; }

        /// <summary>
        /// Passes the message to the base class, then sets Uri; the constructors without a uri
        /// leave Uri null.
        /// </summary>
        public AssetProcessingException(Uri uri, string message) : this(message)
        {
            Uri = uri;
        }

        public AssetProcessingException(Uri uri, string message, Exception inner) : this(message, inner)
        {
            Uri = uri;
        }

        public AssetProcessingException() { }

        public AssetProcessingException(string message) : base(message) { }

        public AssetProcessingException(string message, Exception inner) : base(message, inner) { }
    }
}
