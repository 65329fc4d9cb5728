/*
 * Running game contract. It carries game info, payload and player properties, and keeps the list
 * of active scenes. It loads scenes by name or index, preloads or unloads a scene's bundles, and
 * unloads single scenes. It also exposes a TornDown event next to TearDown.
 */
using System.Collections.Generic;
using CYDAVIK.GameSdk.V1.Events;
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Interfaces
{
    public interface IGame
    {
        event GameTearDownHandler TornDown;
        IGameInfo GameInfo { get; set; }
        GameObject GameObject { get; }
        IGamePayload GamePayload { get; set; }
        IPlayerProperties PlayerProperties { get; set; }

        List<IScene> ActiveScenes { get; set; }
        
        void Setup(IGameSettings gameSettings);
        
		void TearDown();

		void UnloadSceneBundles(IScenePayload scenePayload);

		void UnloadScene(IScene scene);

        string GetBundleManifestKey();

        CYDAVIK.Promises.V1.Interfaces.IPromise PreloadSceneBundles(IScenePayload scenePayload);

        /// <summary>
        /// unloadActiveScenes defaults to true, so a call that omits it asks for the active scenes
        /// to be unloaded.
        /// </summary>
        CYDAVIK.Promises.V1.Interfaces.IPromise<IScene> LoadScene(
            string sceneName,
            bool unloadActiveScenes = true);

		CYDAVIK.Promises.V1.Interfaces.IPromise<IScene> LoadScene(
			int sceneIndex,
			bool unloadActiveScenes = true);
    }
}
