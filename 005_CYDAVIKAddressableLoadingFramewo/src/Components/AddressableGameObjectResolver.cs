/*
 * Spawns the prefab loaded by the generic resolver as a child of a chosen parent, through the
 * injected GameObjectFactory, which instantiates it and injects its dependencies.
 */
using CYDAVIK.AddressableLoadingFramework.Factories;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.AddressableLoadingFramework.Components
{
    [System.Obsolete("To Be Removed. Use Mono/Resolvers/GameObjectResolver.cs")]
    public class AddressableGameObjectResolver : AddressableResolver<GameObject>
    {
        [Zenject.Inject] private GameObjectFactory _factory;
        [SerializeField] private Transform spawnParent;

        private void Awake()
        {
            // With no parent set in the inspector, instances go under this object's own transform.
            if (spawnParent == null) { spawnParent = transform; }
        }

        public override async UniTask LoadAddressable(GameObject asset)
        {
            var instance = _factory.Create(asset, spawnParent);
        }
    }
}
