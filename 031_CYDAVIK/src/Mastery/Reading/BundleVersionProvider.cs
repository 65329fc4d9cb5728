/*
 * Returns version strings for bundle keys from a JSON object of key-to-version pairs, loaded once
 * from a Resources text asset in the constructor.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading
{
	public class BundleVersionProvider : IBundleVersionProvider
	{
		private const string _configPath = "BundleVersionProviderConfig";

		private Dictionary<string, string> _bundleKeys = new Dictionary<string, string>();

		public BundleVersionProvider()
		{
			var config = Resources.Load<TextAsset>(_configPath);

            // With no config asset the map stays empty, so every GetVersion call logs an error.
            if (config != null)
			    _bundleKeys = JsonConvert.DeserializeObject<Dictionary<string, string>>(config.text);
		    else
                Debug.LogError("No config at path: " + _configPath);
		}

		/// <summary>
		/// An unknown key logs an error and returns an empty string instead of null.
		/// </summary>
		public string GetVersion(string bundleKey)
		{
			if (_bundleKeys.ContainsKey(bundleKey))
				return _bundleKeys[bundleKey];
			else
				Debug.LogError("No BundleVersionProvider for key: " + bundleKey);

			return "";
		}
	}
}
