/*
 * Finds and loads character assets through an IAddressableLoader, filtered by a label list and a
 * merge mode. Resource locations are fetched and cached. Load fills the cache on demand, then
 * loads the location whose primary key equals the requested key. Failures are logged and come back
 * as a default result rather than an exception.
 */
using System;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AddressableLoadingFramework.Factories;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace CYDAVIK.AnimatedCharacters.Internal
{
	internal sealed class CharacterAssetLoader : IDisposable
	{
		List<string> _labels;
		readonly Addressables.MergeMode _mergeMode;

		IList<IResourceLocation> _resourceLocations;
		IAddressableLoader _loader;

		public CharacterAssetLoader(IAddressableLoader loader, List<string> labels, Addressables.MergeMode mergeMode)
		{
			_loader = loader;
			// Copies the labels so later changes to the caller's list do not affect queries.
			_labels = labels != null ? new List<string>(labels) : null;
			_mergeMode = mergeMode;
		}


		public async UniTask PreloadResourceLocations<TAssetType>()
		{
			try
			{
				var resourceLocations = await _loader.GetResourceLocations<TAssetType>(_labels, _mergeMode);
				// On failure the cache keeps its earlier contents. The cache is not keyed by
				// TAssetType, so once filled it is reused for every type.
				_resourceLocations = resourceLocations;
			}
			catch (Exception e)
			{
				Debug.LogWarning("Failed to GetResourceLocations");
				Debug.LogException(e);
			}
		}


		public async UniTask<TAssetType> Load<TAssetType>(string addressableKey)
		{
			try
			{
				if (_resourceLocations == null || _resourceLocations.Count <= 0)
				{
					await PreloadResourceLocations<TAssetType>();
				}

				if (_resourceLocations != null && _resourceLocations.Count > 0)
				{
					return await _loader.LoadAssetAsync<TAssetType>(
						_resourceLocations.First(x => x.PrimaryKey == addressableKey));
				}

				Debug.LogWarning("Failed to GetResourceLocations for Character Asset: " + addressableKey);
				return default;
			}
			catch (Exception e)
			{
				Debug.LogWarning("Failed to load Character Asset: " + addressableKey);
				Debug.LogException(e);
				return default;
			}
		}


		public void Dispose()
		{
			_loader = null;

			// Clears only this loader's own copy of the resolver's labels.
			_labels.Clear();
			_labels = null;
		}
	}
}
