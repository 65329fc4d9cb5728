/*
 * Starts an asynchronous Unity scene load and exposes it as a promise that resolves when the load
 * finishes, or fails at once with SceneLoadFailedException when Unity returns no operation.
 */
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CYDAVIK.Mastery.Reading.SceneServices
{
    public class AsyncSceneLoader : ISceneLoader
    {
        private const string _loadFailureMessageFormat = "Failed to load scene '{0}'.";

        public IPromise Load(string sceneName)
        {
            IPromise promise = new Promise();

            AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(sceneName);

            if (asyncOperation != null)
            {
                // The operation's completion callback settles the promise, so it stays pending
                // until Unity finishes the load.
                asyncOperation.completed += (AsyncOperation operation) => promise.Resolve();
            }
            else
            {
                // The operation is null. The scene failed to load.
                promise.Fail(new SceneLoadFailedException(string.Format(_loadFailureMessageFormat, sceneName)));
            }

            return promise;
        }
    }
}
