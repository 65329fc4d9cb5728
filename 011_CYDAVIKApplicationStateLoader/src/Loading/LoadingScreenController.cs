/*
 * Manages at most one instantiated loading screen at a time, placed under a shared parent
 * transform. Showing clones either the given prefab or the default one and awaits its Show.
 * Dismissing awaits Hide, then deactivates and destroys the clone. The _dismissing flag makes
 * dismissals run one after another: a second dismiss waits until the first has finished and only
 * then checks whether a screen is still active.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.ApplicationStateLoader.Loading
{
    internal sealed class LoadingScreenController : IDisposable
    {
        private Transform _loadingScreenParent;
        private LoadingScreen _activeLoadingScreen;
        private LoadingScreen _defaultLoadingScreen;
        /// <summary>
        /// True while a dismissal is running; DismissLoadingScreen polls it through
        /// MonitorDismissal.
        /// </summary>
        private bool _dismissing;

        internal LoadingScreenController(Transform loadingScreenParent, LoadingScreen defaultLoadingScreen)
        {
            _loadingScreenParent = loadingScreenParent;
            _defaultLoadingScreen = defaultLoadingScreen;
        }

        internal async UniTask<LoadingScreen> ShowLoadingScreen(LoadingScreen loadingScreen)
        {
            // A second show while a screen is active does nothing and returns null rather than the
            // existing screen.
            if (_activeLoadingScreen != null)
            {
                Debug.LogWarning(
                    "[LOADING_SCREEN] You are trying to show a loading screen while one is already active");
                return null;
            }

            if (loadingScreen == null && _defaultLoadingScreen == null)
            {
                throw new Exception(
                    "[LOADING_SCREEN] CAN'T SHOW A LOADING SCREEN, The LoadingScreenController should be initialized with a default loading screen or a loading screen should be passed in to show.");
            }

            // The prefab is cloned under the parent, so only the clone is later hidden and
            // destroyed.
            _activeLoadingScreen = UnityEngine.Object.Instantiate(loadingScreen == null
                    ? _defaultLoadingScreen
                    : loadingScreen,
                _loadingScreenParent.transform);

            await _activeLoadingScreen.Show();
            return _activeLoadingScreen;
        }

        internal async UniTask DismissLoadingScreen(bool force = false)
        {
            // Polls every frame until no other dismissal is running; a dismiss called during
            // another one's Hide then finds _activeLoadingScreen null and only logs a warning.
            await UniTask.WaitUntil(MonitorDismissal);

            if (_activeLoadingScreen == null)
            {
                Debug.LogWarning("[LOADING_SCREEN] You are trying to Dismiss a NULL loading screen");
                return;
            }

            _dismissing = true;

            // A forced dismissal skips Hide and destroys the screen at once.
            if (force)
            {
                UnityEngine.Object.Destroy(_activeLoadingScreen.gameObject);
                _activeLoadingScreen = null;
                _dismissing = false;
                return;
            }

            // Hide is awaited only while the screen is active in the hierarchy; otherwise the
            // screen is destroyed without it.
            if (_activeLoadingScreen.gameObject.activeInHierarchy)
            {
                await _activeLoadingScreen.Hide();

                // Checked again after the await because Dispose can clear the field while Hide is
                // running.
                if (_activeLoadingScreen != null)
                {
                    _activeLoadingScreen.gameObject.SetActive(false);
                }
            }

            if (_activeLoadingScreen != null)
            {
                UnityEngine.Object.Destroy(_activeLoadingScreen.gameObject);
            }

            _activeLoadingScreen = null;
            _dismissing = false;
        }

        public void Dispose()
        {
            // Destroying the parent also destroys any active screen under it, because Unity
            // destroys children with their parent.
            UnityEngine.Object.Destroy(_loadingScreenParent.gameObject);
            _defaultLoadingScreen = null;
            _loadingScreenParent = null;
            _activeLoadingScreen = null;
        }

        private bool MonitorDismissal()
        {
            return !_dismissing;
        }
    }
}
