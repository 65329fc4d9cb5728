/*
 * Collects pending Addressables loads for audio clips and textures. Adding keys starts one load
 * per key right away, because AddRange enumerates the Select at once; AssetValidationService later
 * awaits the stored tasks and inspects their handles.
 */
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace AppSpecific.Runtime.Debug.Activity.Validation
{
    internal class ValidationData
    {
        internal List<UniTask<AsyncOperationHandle<AudioClip>>> AudioClips { get; private set; } = new();
        internal List<UniTask<AsyncOperationHandle<Texture>>> Textures { get; private set; } = new();

        internal void AddAudioClips(List<string> keys)
        {
            AudioClips.AddRange(keys.Select(key => LoadAssetAsyncHandle<AudioClip>(key)));
        }

        internal void AddTextures(List<string> keys)
        {
            Textures.AddRange(keys.Select(key => LoadAssetAsyncHandle<Texture>(key)));
        }

        /// <summary>
        /// Returns the handle rather than its result so the caller can read Status and
        /// OperationException and release it.
        /// </summary>
        private async UniTask<AsyncOperationHandle<T>> LoadAssetAsyncHandle<T>(string key) 
        {
            var handle = Addressables.LoadAssetAsync<T>(key);
            await handle;
            return handle;
        }
    }
}
