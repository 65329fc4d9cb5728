/*
 * Exception for a failed asset request that records the requested Uri. Uri has a public setter, so
 * it can also be set after construction.
 */
using System;

namespace CYDAVIK.AssetServices.V1.Exceptions
{
    public class AssetRequestFailedException : Exception
    {
        public Uri Uri { get; set; }

        /// <summary>
        /// Uses the parameterless base constructor, so Message falls back to the default text that
        /// Exception supplies.
        /// </summary>
        public AssetRequestFailedException(Uri uri)
        {
            Uri = uri;
        }

        public AssetRequestFailedException(Uri uri, string message) : this(message)
        {
            Uri = uri;
        }

        public AssetRequestFailedException(Uri uri, string message, Exception inner) : this(message, inner)
        {
            Uri = uri;
        }

        public AssetRequestFailedException() {}

        public AssetRequestFailedException(string message) : base(message) {}

        public AssetRequestFailedException(string message, Exception inner) : base(message, inner) {}
    }
}
