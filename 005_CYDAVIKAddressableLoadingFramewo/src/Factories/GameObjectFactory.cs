using UnityEngine;
using Zenject;

namespace CYDAVIK.AddressableLoadingFramework.Factories
{
    /// <summary>
    /// Factory to spawn GameObjects/Prefabs and inject their Dependencies
    /// </summary>
    public class GameObjectFactory : IFactory<GameObject, GameObject>
    {
        /// <summary>
        /// Filled by Zenject when the installer's AsSingle binding creates this factory.
        /// </summary>
        [Inject]
        private readonly DiContainer _container;

        /// <summary>
        /// Spawn and Inject Dependencies into the GameObject/Prefab
        /// </summary>
        /// <param name="prefab">Prefab to Instantiate</param>
        /// <returns>Instantiated GO/Prefab</returns>
        public GameObject Create(GameObject prefab)
        {
            return _container.InstantiatePrefab(prefab);
        }

        /// <summary>
        /// Spawn and Inject Dependencies into the GameObject/Prefab
        /// </summary>
        /// <param name="prefab">Prefab to Instantiate</param>
        /// <param name="parent"></param>
        /// <returns>Instantiated GO/Prefab</returns>
        public GameObject Create(GameObject prefab, Transform parent)
        {
            // Position and rotation come from the prefab, relative to parent.
            return _container.InstantiatePrefab(prefab, parent);
        }

        /// <summary>
        /// Spawn and Inject Dependencies into the GameObject/Prefab
        /// </summary>
        /// <param name="prefab">Prefab to Instantiate</param>
        /// <param name="position">World space</param>
        /// <param name="rotation">World space</param>
        /// <param name="parentTransform">Parent Transform</param>
        /// <returns>Instantiated GO/Prefab</returns>
        public GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation, Transform parentTransform)
        {
            return _container.InstantiatePrefab(prefab, position, rotation, parentTransform);
        }
    }
}
