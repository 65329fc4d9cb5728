/*
 * Public entry point for loading and unloading Addressables content catalogs. Each overload
 * forwards straight to one private CatalogLoaderImpl and awaits it. All record of which catalogs
 * exist lives in that single implementation object, so a catalog must be unloaded through the same
 * CatalogLoader that loaded it. Dispose passes through to the implementation, which unregisters
 * every catalog it recorded.
 */
using CYDAVIK.ApplicationContentLoading.Configs;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine.AddressableAssets;

namespace CYDAVIK.ApplicationContentLoading
{
    public sealed class CatalogLoader : IDisposable
    {
        // ================================================================ //
        #region <<---- PROPERTIES ---->>

        private readonly CatalogLoaderImpl _catalogLoader = new CatalogLoaderImpl();

        #endregion
        // ================================================================ //
        #region <<---- METHODS ---->>

        // ------------------------------------------------ //
        #region <<---- LOAD CATALOG ---->>

        public async UniTask LoadCatalog(
            DirectoryInfo directoryInfo, 
            bool sharedCatalog, 
            CancellationToken cancellationToken = default)
        {
            // Only *.json files directly inside the directory are loaded, and a missing directory
            // throws DirectoryNotFoundException.
            await _catalogLoader.LoadCatalog(directoryInfo, sharedCatalog, cancellationToken);
        }

        public async UniTask LoadCatalog(
            IReadOnlyList<FileInfo> fileInfos, 
            bool sharedCatalog,
            CancellationToken cancellationToken = default)
        {
            // Files load one at a time in list order, so the first failure stops the remaining
            // ones.
            await _catalogLoader.LoadCatalog(fileInfos, sharedCatalog, cancellationToken);
        }

        public async UniTask LoadCatalog(
            FileInfo fileInfo, 
            bool sharedCatalog,
            CancellationToken cancellationToken = default)
        {
            await _catalogLoader.LoadCatalog(fileInfo, sharedCatalog, cancellationToken);
        }

        public async UniTask LoadCatalog(
            IReadOnlyList<string> paths, 
            bool sharedCatalog, 
            CancellationToken cancellationToken = default)
        {
            await _catalogLoader.LoadCatalog(paths, sharedCatalog, cancellationToken);
        }

        public async UniTask LoadCatalog(
            string path, 
            bool sharedCatalog = false, 
            CancellationToken cancellationToken = default)
        {
            // sharedCatalog defaults to false only on this single-path overload.
            await _catalogLoader.LoadCatalog(path, sharedCatalog, cancellationToken);
        }

        #endregion
        // ------------------------------------------------ //
        #region <<---- UNLOAD CATALOG ---->>

        public async UniTask UnloadCatalog(
            string path,
            bool sharedCatalog = false, 
            CancellationToken cancellationToken = default)
        {
            // The path must equal the key recorded at load time, which is the catalog's LocatorId.
            // An unknown key throws CatalogNotFoundUnloadException.
            await _catalogLoader.UnloadCatalog(path, sharedCatalog, cancellationToken);
        }

        public async UniTask UnloadCatalog(
            IReadOnlyList<string> paths, 
            bool sharedCatalogs, 
            CancellationToken cancellationToken = default)
        {
            // Unloads in order; a blank or unknown path throws and leaves later paths untouched.
            await _catalogLoader.UnloadCatalog(paths, sharedCatalogs, cancellationToken);
        }

        #endregion
        // ------------------------------------------------ //

        #endregion
        // ================================================================ //
        #region <<---- INTERFACE IMPL ---->>

        public void Dispose()
        {
            _catalogLoader?.Dispose();
        }

        #endregion
        // ================================================================ //
    }
}
