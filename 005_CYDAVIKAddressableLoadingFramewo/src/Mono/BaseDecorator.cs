using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AddressableLoadingFramework.Mono.Resolvers;
using UnityEngine;
using Zenject;

namespace CYDAVIK.AddressableLoadingFramework.Mono
{
    /// <summary>
    /// Base for components that hand a resolver on the same object to an injected loader of type T.
    /// It only forwards work; the resolver does the loading.
    /// </summary>
    public abstract class BaseDecorator<T> : MonoBehaviour where T : IAddressableLoader
    {
        [SerializeField] private BaseResolver _resolver;
        [SerializeField] private bool _loadOnStart;

        private void Awake()
        {
            if (_resolver != null)
            {
                return;
            }

            // Used only when no resolver was assigned in the inspector, so an explicit assignment
            // takes precedence.
            _resolver = GetComponent<BaseResolver>();
        }

        private async void Start()
        {
            if (!_loadOnStart) { return; }
            if (_resolver == null) { return; }

            await _resolver.LoadAsset();
        }

        /// <summary>
        /// Zenject calls this at injection time, which may come before Awake fills _resolver, in
        /// which case the resolver on the same object is looked up here.
        /// </summary>
        [Inject]
        protected void ConfigureResolver(T addressableLoader)
        {
            if (_resolver == null) { _resolver = GetComponent<BaseResolver>(); }
            if (_resolver == null) { return; }
            _resolver.Configure(addressableLoader);
        }
    }
}
