/*
 * Carries the Uri of a remote asset request plus two cache settings; both constructors set only
 * the Uri.
 */
using System;
using CYDAVIK.AssetServices.V1.Interfaces;

namespace CYDAVIK.AssetServices.V1.Core
{
    public class RemoteAssetRequest : IRemoteAssetRequest
    {
        public Uri Uri { get; set; }

        public bool UseCache { get; set; }

        public int CacheVersion { get; set; }

        public RemoteAssetRequest(Uri uri)
        {
            Uri = uri;
        }

        public RemoteAssetRequest(string url)
        {
            // The Uri constructor throws on a null string and on a relative or malformed one.
            Uri = new Uri(url);
        }
    }
}
