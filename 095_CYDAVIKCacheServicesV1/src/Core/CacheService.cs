/*
 * Tracks cached files by key in an in-memory index that is loaded lazily from index.json and
 * written back only by Save. Add and Remove change the index at once, but until Save runs a
 * restart reloads the earlier index. The service records paths and checksums; writing a file's
 * contents to the returned FilePath is left to the caller.
 */
using System.Collections.Generic;
using System.IO;
using CYDAVIK.CacheServices.V1.Interfaces;
using CYDAVIK.CacheServices.V1.Payloads;
using Newtonsoft.Json;
using UnityEngine;

namespace CYDAVIK.CacheServices.V1.Core
{
    /// <summary>
    /// Keeps cached files in "cache" under Application.persistentDataPath, with an index.json there
    /// that maps each key to its file and checksum.
    /// </summary>
    public class CacheService : ICacheService
    {
        private readonly string _indexPath = Path.Combine(Application.persistentDataPath, "cache", "index.json");
        private Dictionary<string, CacheFile> _files;

        private Dictionary<string, CacheFile> Files
        {
            get
            {
                if (_files == null)
                {
                    // The first access reads the index from disk, or starts empty when no index
                    // file exists yet.
                    _files = File.Exists(_indexPath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, CacheFile>>(File.ReadAllText(_indexPath))
                        : new Dictionary<string, CacheFile>();
                }
                return _files;
            }
        }

        public CacheFile GetCacheFile(string key)
        {
            return Files.TryGetValue(key, out CacheFile cacheFile) ? cacheFile : null;
        }

        public CacheFile GetCacheFileWithChecksum(string key, string checksum)
        {
            CacheFile cacheFile = GetCacheFile(key);
            // A hit needs a matching checksum and the file still on disk; any mismatch returns
            // null without removing the entry.
            return cacheFile != null && cacheFile.Checksum == checksum && File.Exists(cacheFile.FilePath) ? cacheFile : null;
        }

        public CacheFile Add(string key, string checksum, string fileName)
        {
            // Replacing a key deletes the earlier file first, so adding "icon" with "icon.png"
            // twice deletes that file and records the same path again.
            CacheFile earlier = GetCacheFile(key);
            if (earlier != null)
                Remove(earlier);
            var cacheFile = new CacheFile { Key = key, Checksum = checksum, FilePath = Path.Combine(Path.GetDirectoryName(_indexPath), fileName) };
            Files[key] = cacheFile;
            return cacheFile;
        }

        public void Remove(CacheFile cacheFile)
        {
            if (File.Exists(cacheFile.FilePath))
                File.Delete(cacheFile.FilePath);
            Files.Remove(cacheFile.Key);
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_indexPath));
            File.WriteAllText(_indexPath, JsonConvert.SerializeObject(Files));
        }
    }
}
