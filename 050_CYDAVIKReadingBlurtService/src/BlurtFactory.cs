/*
 * Creates 2D and 3D blurts. A Random type in the data is first resolved to a concrete type by the
 * matching exhaustive picker and written back into the data, and that type selects an Addressables
 * key. CreateBlurt loads that prefab, instantiates it through the GameObjectFactory under the
 * given parent and finds the Blurt component, after which Init applies the data.
 */
using System.Threading;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.Reading.BlurtService.Blurt_2D;
using CYDAVIK.Reading.BlurtService.Blurt_3D;
using CYDAVIK.Reading.BlurtService.Exceptions;
using CYDAVIK.Reading.BlurtService.Shared;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.Reading.BlurtService
{
    /// <summary>
    /// Makes blurts from their Addressables prefabs through the GameObject factory (so Zenject
    /// injects them); a Random type becomes the next type of the exhaustive random lists.
    /// </summary>
    public class BlurtFactory : IBlurtFactory
    {
        #region Private Fields

        private AddressableLoader _addressableLoader;
        private GameObjectFactory _gameObjectFactory;
        /// <summary>
        /// Each factory instance keeps its own 2D and 3D rounds; a Random request takes the next
        /// type of the current round, and ResetRandomlyExhaustiveBlurtList starts fresh ones.
        /// </summary>
        private readonly Blurt2dRandomExhaustivePicker _blurt2dPicker = new Blurt2dRandomExhaustivePicker();
        private readonly Blurt3dRandomExhaustivePicker _blurt3dPicker = new Blurt3dRandomExhaustivePicker();

        #endregion

        [Inject]
        private void InjectDependencies(AddressableLoader addressableLoader, GameObjectFactory gameObjectFactory)
        {
            _addressableLoader = addressableLoader;
            _gameObjectFactory = gameObjectFactory;
        }

        #region Public Methods

        public async UniTask<Blurt2d> CreateBlurt2d(Transform parentTransform, BlurtData2D blurtData, CancellationToken cancellationToken = default)
        {
            // Written back into the caller's data, so after the call blurtData holds the type
            // actually created rather than Random.
            blurtData.BlurtType = _blurt2dPicker.Resolve(blurtData.BlurtType);
            var blurt = await CreateBlurt<Blurt2d>(Blurt2dAddressableKeys.GetAddressableForBlurtType(blurtData.BlurtType), parentTransform, cancellationToken);
            blurt.Init(blurtData);
            return blurt;
        }

        public UniTask<Blurt3d> CreateBlurt3d(BlurtData3D blurtData, CancellationToken cancellationToken = default)
        {
            // Passes a null parent to the overload that takes one.
            return CreateBlurt3d(null, blurtData, cancellationToken);
        }

        public async UniTask<Blurt3d> CreateBlurt3d(Transform parentTransform, BlurtData3D blurtData, CancellationToken cancellationToken = default)
        {
            blurtData.BlurtType = _blurt3dPicker.Resolve(blurtData.BlurtType);
            var blurt = await CreateBlurt<Blurt3d>(Blurt3dAddressableKeys.GetAddressableForBlurtType(blurtData.BlurtType), parentTransform, cancellationToken);
            blurt.Init(blurtData);
            return blurt;
        }

        public void ResetRandomlyExhaustiveBlurtList()
        {
            // Both lists are refilled and reshuffled, so the next Random requests start a new
            // round in each.
            _blurt2dPicker.Reset();
            _blurt3dPicker.Reset();
        }

        #endregion

        #region Private Methods

        private async UniTask<T> CreateBlurt<T>(string addressableKey, Transform parentTransform, CancellationToken cancellationToken) where T : Blurt
        {
            var prefab = await _addressableLoader.LoadAssetAsync<GameObject>(addressableKey);
            // Checked after the load finishes, so a cancelled request still waits for the asset
            // but instantiates nothing and throws OperationCanceledException.
            cancellationToken.ThrowIfCancellationRequested();
            if (prefab == null)
            {
                throw new BlurtServiceAddressableFailedToLoadException(addressableKey);
            }

            // GetComponentInChildren also finds the component on the root, so the blurt script may
            // sit on the prefab's root or on a child.
            var blurt = _gameObjectFactory.Create(prefab, parentTransform).GetComponentInChildren<T>();
            if (blurt == null)
            {
                throw new BlurtServiceBlurtFailedToInstantiateException(addressableKey);
            }

            return blurt;
        }

        #endregion
    }
}
