/*
 * Loads an application state from a StateConfiguration. It records the configuration, resolves an
 * optional loading screen prefab from Addressables and shows a screen. It then downloads the main
 * scene's dependencies and loads that scene in Single mode, reporting progress to the screen, and
 * finally unloads unused assets. LoadState logs and rethrows any failure, while a failed screen
 * lookup is logged and falls back to the default screen. The screen is not dismissed here; callers
 * do that through LoadingScreenActions.
 */
using System;
using System.Threading;
using CYDAVIK.ApplicationFramework;
using CYDAVIK.ApplicationStateLoader.Exceptions;
using CYDAVIK.ApplicationStateLoader.Loading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using Zenject;

namespace CYDAVIK.ApplicationStateLoader
{
    internal sealed class StateLoader : IDisposable
    {
        [Inject] private LoadingScreenActions _loadingScreenActions;
        [Inject] private StateContainer _stateContainer;

        internal async UniTask LoadState(StateConfiguration configuration, CancellationToken cancellationToken)
        {
            if (configuration == null)
            {
                throw new NullConfigurationException();
            }

            // Stored before any loading starts, so it stays set even when a later step fails and
            // the exception is logged and rethrown.
            _stateContainer.Configuration = configuration;
            try
            {
                
                // An invalid runtime key means no custom screen is set, and null makes the
                // controller use its default.
                var loadingScreen = configuration.LoadingScreen.RuntimeKeyIsValid()
                    ? await UnpackLoadingScreen(configuration.LoadingScreen, cancellationToken)
                    : null;
                // If a screen is already active this returns null, and the progress below is then
                // not reported.
                var instantiatedLoadingScreen = await _loadingScreenActions.ShowAndReturnLoadingScreen(loadingScreen);

                    // The loading screen receives download progress through IProgress<float>;
                    // autoReleaseHandle is false and the handle is released once the download ends.
                    var downloadHandle = Addressables.DownloadDependenciesAsync(configuration.MainScene, false);
                    try
                    {
                        // Cancelling the token ends the await with an exception; the finally block
                        // still releases the handle.
                        await downloadHandle.ToUniTask(
                        instantiatedLoadingScreen, cancellationToken: cancellationToken);
                    }
                    finally
                    {
                        Addressables.Release(downloadHandle);
                    }

                // activateOnLoad is true and the priority is 100; LoadSceneMode.Single replaces
                // every currently loaded scene.
                await Addressables.LoadSceneAsync(configuration.MainScene, LoadSceneMode.Single, true, 100)
                    .ToUniTask(instantiatedLoadingScreen, cancellationToken: cancellationToken);

                // Runs only after the new scene has loaded, so assets used only by the replaced
                // scenes can be freed.
                await Resources.UnloadUnusedAssets();
            }
            catch (Exception e)
            {
                // The loading screen stays shown when this rethrows.
                Debug.LogException(e);
                throw;
            }
        }

        /// <summary>
        /// Returns the LoadingScreen component of the referenced prefab. It returns null when the
        /// key is invalid, when the prefab lacks that component, or when any step throws, including
        /// cancellation, because the catch below handles every exception.
        /// </summary>
        private static async UniTask<LoadingScreen> UnpackLoadingScreen(AssetReference loadingScreenReference,
            CancellationToken cancellationToken)
        {
            if (!loadingScreenReference.RuntimeKeyIsValid())
            {
                return null;
            }

            try
            {
                GameObject loadingScreenPrefab = null;
                if (!loadingScreenReference.IsValid() ||
                    loadingScreenReference.OperationHandle.Status != AsyncOperationStatus.Succeeded)
                {
                    var downloadHandle = Addressables.DownloadDependenciesAsync(loadingScreenReference, false);
                    try
                    {
                        await downloadHandle.ToUniTask(cancellationToken: cancellationToken);
                    }
                    finally
                    {
                        Addressables.Release(downloadHandle);
                    }
                    // The load handle stays on the reference, so a later call takes the else
                    // branch and reuses Asset without loading again.
                    loadingScreenPrefab =
                        await loadingScreenReference.LoadAssetAsync<GameObject>().ToUniTask(
                            cancellationToken: cancellationToken);
                }
                else if (loadingScreenReference.OperationHandle.Status == AsyncOperationStatus.Succeeded)
                {
                    loadingScreenPrefab = loadingScreenReference.Asset as GameObject;
                }

                return loadingScreenPrefab != null ? loadingScreenPrefab.GetComponent<LoadingScreen>() : null;
            }

            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        public void Dispose()
        {
            _loadingScreenActions = null;
        }
    }
}
