/*
 * Subtype of AssetRequestFailedException for an absent asset, so handlers that catch the base type
 * also catch it. Each constructor passes its arguments to the base unchanged.
 */
using System;

namespace CYDAVIK.AssetServices.V1.Exceptions
{
    public class MissingAssetException : AssetRequestFailedException
    {
        public MissingAssetException(Uri uri) : base(uri) { }
        
        public MissingAssetException(Uri uri, string message) : base(uri, message) { }
        
        public MissingAssetException(Uri uri, string message, Exception inner) : base(uri, message, inner) { }
        
        public MissingAssetException() { }

        public MissingAssetException(string message) : base(message) { }

        public MissingAssetException(string message, Exception inner) : base(message, inner) { }
    }
}
