/*
 * Loads and unloads content catalogs and fetches node selection art through two injected loaders.
 * Zenject supplies both loaders through method injection, so every call depends on that injection
 * having run. Art is looked up by one fixed key, narrowed by a label built from the node id.
 */
using System.Collections.Generic;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.ApplicationContentLoading;
using CYDAVIK.NodeAssetService.Exceptions;
using Cysharp.Threading.Tasks;
using UnityEngine.AddressableAssets;
using Zenject;

namespace CYDAVIK.NodeAssetService
{
    public class NodeAssetService
    {
        private CatalogLoader _catalogLoader;
        private AddressableLoader _addressableLoader;

        private const string _nodeArtAddressableKey = "node_selection_art";
        private const string _nodeAssetLabelFormat = "node_{0}";

        /// <summary>
        /// Zenject calls this after construction, and until it runs both loader fields are null.
        /// </summary>
        [Inject]
        private void InjectDependencies(CatalogLoader catalogLoader,
            AddressableLoader addressableLoader)
        {
            _catalogLoader = catalogLoader;
            _addressableLoader = addressableLoader;
        }

        public async UniTask LoadCatalog(string catalogUrl) =>
            await _catalogLoader.LoadCatalog(catalogUrl, false);

        /// <summary>
        /// Intersection mode keeps only assets that match both the shared key and the label. For
        /// example, nodeId "7" gives the label "node_7".
        /// </summary>
        public async UniTask<T> LoadNodeSelectionArt<T>(string nodeId) => 
            await _addressableLoader
                .LoadAssetAsync<T>(_nodeArtAddressableKey,
                    new List<string> { string.Format(_nodeAssetLabelFormat, nodeId) },
                    Addressables.MergeMode.Intersection);

        public async UniTask UnloadCatalog(string catalogUrl) =>
            await _catalogLoader.UnloadCatalog(catalogUrl, false);
    }
}
