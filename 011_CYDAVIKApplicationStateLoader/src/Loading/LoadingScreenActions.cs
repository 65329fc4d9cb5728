/*
 * Public wrapper over LoadingScreenController, where each method forwards to the controller and
 * awaits it. ShowAndReturnLoadingScreen is internal, so StateLoader can get the instantiated
 * screen to send progress to, while outside callers can only show or dismiss.
 */
using System;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.ApplicationStateLoader.Loading
{
    public sealed class LoadingScreenActions : IDisposable
    {
        private readonly LoadingScreenController _loadingScreenController;

        internal LoadingScreenActions(LoadingScreenController loadingScreenController)
        {
            _loadingScreenController = loadingScreenController;
        }

        internal async UniTask<LoadingScreen> ShowAndReturnLoadingScreen(LoadingScreen loadingScreen)
        {
            return await _loadingScreenController.ShowLoadingScreen(loadingScreen);
        }
        
        /// <summary>
        /// Passing null shows the default screen that was given to the installer.
        /// </summary>
        public async UniTask ShowLoadingScreen(LoadingScreen loadingScreen = null)
        {
            await _loadingScreenController.ShowLoadingScreen(loadingScreen);
        }

        public async UniTask DismissLoadingScreen(bool force = false)
        {
            await _loadingScreenController.DismissLoadingScreen(force);
        }

        /// <summary>
        /// Disposing destroys the LoadingScreenCanvas object and any screen beneath it.
        /// </summary>
        public void Dispose()
        {
            _loadingScreenController?.Dispose();
        }
    }
}
