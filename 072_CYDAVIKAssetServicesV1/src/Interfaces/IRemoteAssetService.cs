/*
 * Declares the promise-returning remote asset requests, plus RemoteAssetHandler, a delegate that
 * receives a typed response and optional extra arguments.
 */
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using UnityEngine.Networking;

namespace CYDAVIK.AssetServices.V1.Interfaces
{
    /// <summary>
    /// Defines the generic signature for an asset response handler.
    /// </summary>
    public delegate void RemoteAssetHandler<T>(IRemoteAssetResponse<T> response,
        object[] args = null);

    public interface IRemoteAssetService
    {
        IPromise<byte[]> RequestBytes(IRemoteAssetRequest request);

        IPromise<int> RequestFileSize(IRemoteAssetRequest request);

        IPromise<Texture2D> RequestTexture(IRemoteAssetRequest request);

        IPromise<string> RequestText(IRemoteAssetRequest request);

        IPromise<AudioClip> RequestAudioClip(IRemoteAssetRequest request);

        IPromise CacheBytes(IRemoteAssetRequest request, string cacheFilePath);

        /// <summary>
        /// Takes a caller-supplied DownloadHandler; passing null falls back to writing the file at
        /// cacheFilePath.
        /// </summary>
        IPromise CacheBytes(IRemoteAssetRequest request,
            string cacheFilePath, DownloadHandler customHandler);
    }
}
