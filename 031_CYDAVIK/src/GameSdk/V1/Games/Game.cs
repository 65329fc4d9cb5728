/*
 * Runs a game as a Unity component that loads scenes described by its GamePayload and keeps the
 * loaded ones in ActiveScenes. A scene load goes through a chain of promises: the scene factory
 * builds the scene, the scene's preload bundles are fetched, then the scene is parented, loaded
 * and set up. Only once the new scene has loaded are the older active scenes destroyed, when the
 * caller asked for that. Setup must run first so the level and persistent-property services track
 * this game, and GamePayload and GameInfo must be assigned before scenes load or bundle keys are
 * built.
 */
namespace CYDAVIK.GameSdk.V1.Games
{
    using System.Collections.Generic;
    using System.Linq;
    using CYDAVIK.GameSdk.V1.Games.Exceptions;
    using CYDAVIK.GameSdk.V1.Events;
    using CYDAVIK.GameSdk.V1.Interfaces;
    using CYDAVIK.GameSdk.V1.Payloads;
    using CYDAVIK.KrakenIoc.Core.V1;
    using CYDAVIK.Promises.V1.Core;
    using CYDAVIK.Promises.V1.Interfaces;
    using JsonServices.V1.Interfaces;
    using UnityEngine;

    public class Game : MonoBehaviour, IGame
    {
        /// <summary>
        /// These four services are filled by the KrakenIoc container through [Inject] and are used
        /// without null checks, so the game must come from that container.
        /// </summary>
        [Inject] private ISceneFactory _sceneFactory;
        [Inject] private IGameAssetService _gameAssetService;
        [Inject] private IPersistentPlayerPropertyService _persistentPlayerPropertyService;
        [Inject] private ILevelService _levelService;

        public event GameTearDownHandler TornDown;

        [Inject] public IPlayerProperties PlayerProperties { get; set; }

        public IGameInfo GameInfo { get; set; }

        public GameObject GameObject => gameObject;

        public IGamePayload GamePayload { get; set; }

        public List<IScene> ActiveScenes { get; set; }

        void Awake()
        {
            // The list is created in Awake, which Unity calls when the component is created, so it
            // exists before any scene is loaded or removed.
            ActiveScenes = new List<IScene>();
        }

        public virtual void Setup(IGameSettings gameSettings)
        {
            // Both services are told about this game here; Game<T> calls this before its typed
            // Setup, so tracking is in place before subclass setup code runs.
            _levelService.SetTrackedGame(this);
            _persistentPlayerPropertyService.SetTrackedGame(this);
        }

        public IPromise<IScene> LoadScene(int sceneIndex, bool unloadActiveScenes = true)
        {
            // An out-of-range index is clamped to the nearest scene rather than rejected: with
            // three scenes, 5 becomes 2 and -1 becomes 0.
            sceneIndex = Mathf.Clamp(sceneIndex, 0, GamePayload.Scenes.Length - 1);
            var scenePayload = GamePayload.Scenes[sceneIndex];
            return OnLoadScene(scenePayload, unloadActiveScenes);
        }

        public IPromise<IScene> LoadScene(string sceneName, bool unloadActiveScenes = true)
        {
            var promise = new Promise<IScene>();

            // A null scene array falls through to the failed promise below, the same as a missing
            // name.
            if (GamePayload.Scenes != null)
            {
                foreach (var scenePayload in GamePayload.Scenes)
                {
                    if (scenePayload.SceneName == sceneName)
                    {
                        // The first scene whose name matches wins; later duplicates are never
                        // reached.
                        return OnLoadScene(scenePayload, unloadActiveScenes);
                    }
                }
            }

            // The returned promise is already failed with SceneNotFoundException, so callers
            // handle a bad name through the promise, not through an exception.
            promise.Fail(new SceneNotFoundException(sceneName));

            return promise;
        }

        IPromise<IScene> OnLoadScene(IScenePayload scenePayload, bool unloadActiveScenes)
        {
            // Chain passes the created scene plus the unload flag to OnSceneCreated, so the flag
            // travels through every step without being stored on the game.
            return _sceneFactory
                .Create(this, scenePayload)
                .Chain(OnSceneCreated, unloadActiveScenes);
        }

        IPromise<IScene> OnSceneCreated(IScene scene, bool unloadActiveScenes)
        {
            // The scene's bundles are preloaded before OnSetupScene runs, so the scene's Load and
            // Setup can expect those bundles to have been requested.
            return PreloadSceneBundles(scene.ScenePayload).Chain(OnSetupScene, scene, unloadActiveScenes);
        }

        protected virtual IPromise<IScene> OnSetupScene(IScene scene, bool unloadActiveScenes)
        {
            var nextScene = scene;

            nextScene.Game = this;
            // Passing false keeps the scene's local position, rotation and scale as they are,
            // relative to the game object instead of the world.
            nextScene.GameObject.transform.SetParent(transform, false);
            nextScene.SceneCompleted += OnSceneCompleted;

            // Old scenes are destroyed only after the new scene's Load resolves, and the new scene
            // is added to ActiveScenes after that, so it is not destroyed along with them.
            return nextScene.Load().Chain(() =>
            {
                if (unloadActiveScenes)
                {
                    UnloadActiveScenes();
                }

                nextScene.Setup();
                ActiveScenes.Add(scene);

                return Promise<IScene>.Resolved(scene);
            });
        }

        void UnloadActiveScenes()
        {
            // Unload old scenes loaded before loading new scene
            for (int i = ActiveScenes.Count - 1; i >= 0; i--)
            {
                // Walking from the end lets RemoveAt drop each entry without shifting the ones
                // still to visit.
                Destroy(ActiveScenes[i].GameObject);
                ActiveScenes.RemoveAt(i);
            }
            // Runs after the scene objects are destroyed so assets used only by those scenes can
            // be released.
            Resources.UnloadUnusedAssets();
        }

        void OnSceneCompleted(object sender, SceneCompletedEventArgs e)
        {

        }

        public IPromise PreloadSceneBundles(IScenePayload scenePayload)
        {
            if (scenePayload?.PreloadBundles != null)
            {
                var bundlePromises = new List<IPromise<AssetBundle>>();
                var bundleManifest = GetBundleManifestKey();

                foreach (var preloadBundle in scenePayload.PreloadBundles)
                {
                    // A bundle that fails to load is logged with the manifest key and bundle name,
                    // for example quiz/42:ui.
                    var promise = _gameAssetService.GetAssetBundle(preloadBundle)
                        .Catch((e) =>
                        {
                            Debug.LogErrorFormat("Scene: Could not preload asset bundle: {0}:{1}", bundleManifest, preloadBundle);
                        });
                    bundlePromises.Add(promise);
                }

                // The combined promise covers every bundle request for this scene.
                var bundleAssetRequests = new Promise().All(bundlePromises.ToArray());
                // Cancelling the combined promise is forwarded to each bundle request, since
                // cancelling it alone would leave those requests running.
                bundleAssetRequests.CancelRequested += (sender, e) =>
                {
                    foreach (var promise in bundlePromises)
                    {
                        promise.RequestCancel();
                    }
                };
                return bundleAssetRequests;
            }

            // A null payload or a scene with no preload list gives an already resolved promise, so
            // the load chain goes straight on.
            return Promise.Resolved();
        }

        public void UnloadSceneBundles(IScenePayload scenePayload)
        {
            if (scenePayload?.PreloadBundles != null)
            {
                foreach (var preloadBundle in scenePayload.PreloadBundles)
                {
                    // Each bundle named in the payload is unloaded through the asset service; this
                    // is the counterpart of PreloadSceneBundles.
                    _gameAssetService.UnloadBundle(preloadBundle);
                }
            }
        }

        public void UnloadScene(IScene scene)
        {
            // Only removes and destroys the scene; its preloaded bundles stay loaded unless
            // UnloadSceneBundles is also called.
            ActiveScenes.Remove(scene);
            Destroy(scene.GameObject);
        }

        public string GetBundleManifestKey()
        {
            // Needs GameInfo to be set; ActivityType "quiz" with GameActivityId 42 gives
            // "quiz/42".
            return $"{GameInfo.ActivityType}/{GameInfo.GameActivityId}";
        }

        public void TearDown()
        {
            // Only raises TornDown; scenes and bundles are left for the listeners to clean up.
            TornDown?.Invoke(this, new GameTornDownEventArgs());
        }
    }
}
