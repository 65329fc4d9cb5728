/*
 * A remote asset request exposes a read-only Uri and two settable cache options.
 */
using System;

namespace CYDAVIK.AssetServices.V1.Interfaces
{
    public interface IRemoteAssetRequest
    {
        Uri Uri { get; }
        bool UseCache { get; set; }
        int CacheVersion { get; set; }
    }
}
