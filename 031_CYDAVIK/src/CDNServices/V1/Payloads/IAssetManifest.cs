/*
 * Per-key asset manifest: string maps give each asset key its path, CRC, cache key and size, next
 * to an include list and an optional version override; the Has and Get method pairs query those
 * maps by key.
 */
using System.Collections.Generic;
using CYDAVIK.CDNServices.V1.Payloads;

namespace CYDAVIK.CDNServices.V1.Payloads {
    public interface IAssetManifest {
        Dictionary<string, string> Assets { get; set; }
        Dictionary<string, string> Crc { get; set; }
        Dictionary<string, string> CacheKeys { get; set; }
        Dictionary<string, string> AssetSizes { get; set; }
        List<string> Include { get; set; }
        string VersionOverride { get; set; }

        bool HasVersionOverride();

        string GetPathForKey(string key);

        bool HasKey(string key);

        string GetCrc(string key);

        bool HasCrc(string key);

        bool HasCacheKey(string key);

        string GetCacheKey(string key);

        bool HasAssetSize(string key);

        /// <summary>
        /// AssetSizes maps keys to strings, yet GetAssetSize returns an int; HasAssetSize lets
        /// callers check the key first.
        /// </summary>
        int GetAssetSize(string key);
    }
}
