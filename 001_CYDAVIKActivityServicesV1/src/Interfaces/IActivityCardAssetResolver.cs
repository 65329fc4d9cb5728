using CYDAVIK.DescriptiveDataServices.V1.Payloads;
using UnityEngine;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	/// <summary>
	/// Declares an object that fetches assets required by ActivityCards
	/// </summary>
	public interface IActivityCardAssetResolver
	{
		/// <summary>
		/// Attempts to load and return the activity icon asset for the provided activity information payload
		/// </summary>
		IPromise<Texture2D> GetActivityIcon(IActivityInfo activityInfoPayload);

		/// <summary>
		/// Unloads the activity icon asset for the provided activity information payload
		/// </summary>
		void UnloadActivityIcon(IActivityInfo activityInfoPayload);

		/// <summary>
		/// Clears and unloads all cached assets
		/// </summary>
		void UnloadCached();

		/// <summary>
		/// Attemps to load and return the activity card asset bundle
		/// <remarks>Will return the cached asset bundle should it already be loaded.</remarks>
		/// </summary>
		IPromise<AssetBundle> GetActivityCardAssetBundle();

		/// <summary>
		/// Unloads the activity card assets
		/// </summary>
		void UnloadActivityCardAssets();
	}
}
