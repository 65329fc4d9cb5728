/*
 * Tracks the name of the last requested scene and forwards each change to the injected loader,
 * failing early on a null request.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SceneServices
{
    public class SceneService : ISceneService
    {
        [Inject] private readonly ISceneLoader _sceneLoader;

        public string CurrentSceneName { get; private set; }

        public IPromise ChangeScene(ISceneInfo sceneInfo)
        {
            if (sceneInfo == null)
            {
                return Promise.Failed(new ArgumentNullException("sceneInfo"));
            }

            if (CurrentSceneName == sceneInfo.SceneName)
            {
                Debug.LogWarning("SceneService: Reloading scene '" + sceneInfo.SceneName + "'. The scene is already open.");
            }

            // The name is recorded before the load starts, so CurrentSceneName reports the new
            // scene while loading and even if the load fails.
            CurrentSceneName = sceneInfo.SceneName;

            return _sceneLoader.Load(sceneInfo.SceneName);
        }
    }
}
