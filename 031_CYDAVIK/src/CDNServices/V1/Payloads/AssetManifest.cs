/*
 * Holds a parsed asset manifest: a key-to-path map plus optional CRC, cache key and size tables.
 * Each getter returns null, or zero for sizes, when its table or key is absent.
 */
using System.Collections.Generic;

namespace CYDAVIK.CDNServices.V1.Payloads
{
	public class AssetManifest : IAssetManifest
	{
		public Dictionary<string, string> Assets { get; set; }
		public Dictionary<string, string> Crc { get; set; }
		public Dictionary<string, string> CacheKeys { get; set; }
		public Dictionary<string, string> AssetSizes { get; set; }
		public List<string> Include { get; set; }

		public string VersionOverride { get; set; }
		
		public AssetManifest()
		{
			// Only Assets is created here. The other tables can stay null, which the Has methods
			// check before any lookup.
			Assets = new Dictionary<string, string>();
		}

		public string GetPathForKey(string key)
		{
			if (HasKey(key))
				return Assets[key];

			return null;
		}

		public bool HasVersionOverride()
		{
			return !string.IsNullOrEmpty(VersionOverride);
		}

		public bool HasKey(string key)
		{
			// A null or empty key counts as absent instead of throwing.
			return !string.IsNullOrEmpty(key) && Assets.ContainsKey(key);
		}

		public string GetCrc(string key)
		{
			if (HasCrc(key))
				return Crc[key];

			return null;
		}

		public bool HasCrc(string key)
		{
			return Crc != null && Crc.ContainsKey(key);
		}

		public bool HasCacheKey(string key)
		{
			return CacheKeys != null && CacheKeys.ContainsKey(key);
		}

		public string GetCacheKey(string key)
		{
			if (HasCacheKey(key))
				return CacheKeys[key];

			return null;
		}

		public bool HasAssetSize(string key)
		{
			return AssetSizes != null && AssetSizes.ContainsKey(key);
		}

		public int GetAssetSize(string key)
		{
			// Sizes are stored as strings, so "2048" becomes 2048, and a non-numeric value throws
			// FormatException. A missing entry gives 0, the same result as a size of zero.
			if (HasAssetSize(key))
				return System.Convert.ToInt32(AssetSizes[key]);

			return 0;
		}
	}
}
