/*
 * Builds a wrap-up screen manager on request. It loads the prefab stored under its own addressable
 * key, instantiates it without a parent and takes its WrapUpScreenManager component. It then
 * awaits that manager's Initialize before handing it back.
 */
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.TemplatesWrapUpScreen.API;
using CYDAVIK.TemplatesWrapUpScreen.API.Factories;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesWrapUpScreen.WrapUpScreen
{
    public class WrapUpScreenFactory : IWrapUpScreenFactory
    {
        private const string WrapUpAddressableKey = "WrapUpScreenPrefab";
        
        private readonly GameObjectFactory _gameObjectFactory;
        private readonly AddressableLoader _addressableLoader;
    
        /// <summary>
        /// Zenject calls this private constructor through the Inject attribute and supplies both
        /// loaders.
        /// </summary>
        [Inject]
        private WrapUpScreenFactory(
            GameObjectFactory gameObjectFactory,
            AddressableLoader addressableLoader)
        {
            _gameObjectFactory = gameObjectFactory;
            _addressableLoader = addressableLoader;
        }
        
        public async UniTask<WrapUpScreenManager> Create()
        {
            GameObject wrapUpPrefab = await _addressableLoader
                .LoadAssetAsync<GameObject>(WrapUpAddressableKey);

            // A missing prefab fails here with a message naming the key, instead of failing later
            // at GetComponent.
            if (wrapUpPrefab == null)
            {
                throw new System.NullReferenceException(
                    $"Prefab not found: {WrapUpAddressableKey}");
            }

            GameObject wrapUpGameObject = _gameObjectFactory.Create(wrapUpPrefab);

            WrapUpScreenManager wrapUpScreen = wrapUpGameObject
                .GetComponent<WrapUpScreenManager>();

            await wrapUpScreen.Initialize();

            return wrapUpScreen;
        }
    }
}
