using CYDAVIK.CacheServices.V1.Payloads;

namespace CYDAVIK.CacheServices.V1.Interfaces
{
    /// <summary>
    /// Files kept on the device by key; changes to the index are kept on disk by Save.
    /// </summary>
    public interface ICacheService
    {
        CacheFile GetCacheFile(string key);

        /// <summary>
        /// Null unless the file for the key is on disk and was stored with this checksum.
        /// </summary>
        CacheFile GetCacheFileWithChecksum(string key, string checksum);

        /// <summary>
        /// Makes the entry for key, its file named fileName in the cache folder, in place of any
        /// earlier one.
        /// </summary>
        CacheFile Add(string key, string checksum, string fileName);

        void Remove(CacheFile cacheFile);
        void Save();
    }
}
