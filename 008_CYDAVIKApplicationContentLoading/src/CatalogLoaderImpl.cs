/*
 * Tracks Addressables content catalogs in a table from locator id to CatalogInstance, and loads,
 * re-registers or unregisters them. Every load overload narrows its input down to the string-path
 * overload: a directory becomes its *.json files, each file becomes its full name, and lists are
 * walked one item at a time. A new catalog is read and stored. A known key whose map was
 * unregistered is re-added from the stored map instead. Unloading unregisters the map and sweeps
 * unused assets but keeps the table entry, and Dispose unregisters everything and empties the
 * table.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using CYDAVIK.ApplicationContentLoading.Exceptions;

namespace CYDAVIK.ApplicationContentLoading
{
    internal sealed class CatalogLoaderImpl :
        IDisposable
    {
        // ================================================================ //
        #region <<---- CONSTS ---->>

        private const string DuplicateCatalogWarning = "Tried to load Duplicate Catalog: (<color=lime>{0}</color>). Ignoring. " +
            "Check your code and make sure each Catalog is only being loaded once.";
        /// <summary>
        /// Logged instead of throwing when an unload finds the entry present but its map already
        /// unregistered.
        /// </summary>
        private const string CatalogAlreadyUnloadedWarning = "Tried to unload Catalog: (<color=lime>{0}</color>), "  +
            "but it has already been unloaded. Ignoring. Check your code and make sure each Catalog is only being unloaded once.";
        private const string LoadedCatalogMessage = "Loaded Catalog: <color=lime>{0}</color>";
        private const string ReloadedCatalogMessage = "Reloaded Catalog: <color=lime>{0}</color>";
        private const string UnloadedCatalogMessage = "Unloaded Catalog: <color=lime>{0}</color>";

        #endregion
        // ================================================================ //
        #region <<---- PROPERTIES ---->>

        private readonly Dictionary<string, CatalogInstance> _availableCatalogs = new Dictionary<string, CatalogInstance>();

        #endregion
        // ================================================================ //
        #region <<---- METHODS ---->>

        // ------------------------------------------------ //
        #region <<---- LOAD CATALOG ---->>

        /// <summary>
        /// Loads all Catalogs contained within <paramref name="directoryInfo"/>.
        /// </summary>
        /// <param name="directoryInfo">What directory contains the Catalogs?</param>
        internal async UniTask LoadCatalog(DirectoryInfo directoryInfo, bool sharedCatalog, CancellationToken cancellationToken)
        {
            if(!directoryInfo.Exists)
                throw new DirectoryNotFoundException(directoryInfo.FullName);

            // GetFiles with this pattern searches the top directory only, so catalogs in
            // subfolders are not picked up.
            FileInfo[] files = directoryInfo.GetFiles("*.json");

            await LoadCatalog(files, sharedCatalog, cancellationToken);
        }

        /// <summary>
        /// Loads all Catalogs in <paramref name="fileInfos"/>.
        /// </summary>
        /// <param name="fileInfos">What Catalogs should be loaded?</param>
        internal async UniTask LoadCatalog(IReadOnlyList<FileInfo> fileInfos, bool sharedCatalog, CancellationToken cancellationToken)
        {
            for(int i = 0; i < fileInfos.Count; i++)
            {
                await LoadCatalog(fileInfos[i], sharedCatalog, cancellationToken);
            }
        }

        /// <summary>
        /// Loads the Catalog at <paramref name="fileInfo"/>.
        /// </summary>
        /// <param name="fileInfo">Where is the Catalog located?</param>
        internal async UniTask LoadCatalog(FileInfo fileInfo, bool sharedCatalog, CancellationToken cancellationToken)
        {
            await LoadCatalog(fileInfo.FullName, sharedCatalog, cancellationToken);
        }

        /// <summary>
        /// Loads all Catalogs in <paramref name="paths"/>.
        /// </summary>
        /// <param name="paths">Where are the Catalogs located?</param>
        internal async UniTask LoadCatalog(IReadOnlyList<string> paths, bool sharedCatalog, CancellationToken cancellationToken)
        {
            for(int i = 0; i < paths.Count; i++)
            {
                await LoadCatalog(paths[i], sharedCatalog, cancellationToken);
            }
        }

        /// <summary>
        /// Loads the Catalog at <paramref name="path"/>.
        /// </summary>
        /// <param name="path">Where is the Catalog located?</param>
        internal async UniTask LoadCatalog(string path, bool sharedCatalog, CancellationToken cancellationToken)
        {
            // IsNullOrWhiteSpace already covers null and empty, so any blank path throws before
            // the table is consulted.
            if(string.IsNullOrWhiteSpace(path) || string.IsNullOrEmpty(path))
                throw new NullOrEmptyCatalogLoadPathException();

            // The lookup uses the caller's path, while new entries are stored under the map's
            // LocatorId. This branch is therefore reached only when the path equals a stored
            // LocatorId.
            if(_availableCatalogs.ContainsKey(path))
            {
                var instanceRefance = _availableCatalogs[path];

                if(instanceRefance.IsLoaded)
                    Debug.LogWarningFormat(DuplicateCatalogWarning, path);
                else
                {
                    // Re-adds the same map object kept in the instance, so IsLoaded turns true
                    // again without any file access.
                    Addressables.AddResourceLocator(instanceRefance.ResourceLocationMap);
                    Debug.LogFormat(ReloadedCatalogMessage, path);
                }
            }
            else
            {
                try
                {
                    // Passing false keeps the returned handle from being released automatically,
                    // and Addressables registers the loaded locator itself. A locator of another
                    // type becomes null through the as cast, and reading its LocatorId then throws
                    // inside this try.
                    var locationMap = await Addressables.LoadContentCatalogAsync(path, false).ToUniTask(cancellationToken: cancellationToken) as ResourceLocationMap;

                    CatalogInstance instance = new CatalogInstance(locationMap, sharedCatalog);

                    // The key becomes the map's LocatorId rather than the input path. If that id
                    // is already a key, Add throws ArgumentException, which the catch wraps
                    // together with the id.
                    path = instance.ResourceLocationMap.LocatorId;
                    _availableCatalogs.Add(path, instance);
                    Debug.LogFormat(LoadedCatalogMessage, path);
                }
                catch(Exception exception)
                {
                    // Any failure, including cancellation through the token, reaches callers as
                    // CatalogLoadFailedException with the path and the original message.
                    throw new CatalogLoadFailedException(path, exception);
                }
            }
        }

        #endregion
        // ------------------------------------------------ //
        #region <<---- UNLOAD CATALOG ---->>

        internal async UniTask UnloadCatalog(string path, bool sharedCatalog, CancellationToken cancellationToken)
        {
            if(string.IsNullOrWhiteSpace(path) || string.IsNullOrEmpty(path))
                throw new NullOrEmptyCatalogUnloadPathException();

            if(!_availableCatalogs.ContainsKey(path))
                throw new CatalogNotFoundUnloadException(path);

            if(_availableCatalogs[path].IsLoaded)
            {
                // The instance stays in the table after removal, so a later LoadCatalog with this
                // key takes the re-register branch.
                Addressables.RemoveResourceLocator(_availableCatalogs[path].ResourceLocationMap);
                Debug.LogFormat(UnloadedCatalogMessage, path); 
                
                // Awaited so the caller resumes only after Unity has released the assets that are
                // no longer referenced.
                await Resources.UnloadUnusedAssets().ToUniTask(cancellationToken: cancellationToken);
                return;
            }
            
            Debug.LogWarningFormat(CatalogAlreadyUnloadedWarning, path);
        }

        internal async UniTask UnloadCatalog(CatalogInstance catalogInstance, bool sharedCatalog, CancellationToken cancellationToken)
        {
            // Uses LocatorId, the same value used as the table key when the catalog was first
            // loaded.
            await UnloadCatalog(catalogInstance.ResourceLocationMap.LocatorId, sharedCatalog, cancellationToken);
        }

        internal async UniTask UnloadCatalog(IReadOnlyList<string> paths, bool sharedCatalogs, CancellationToken cancellationToken)
        {
            for(int i = 0; i < paths.Count; i++)
            {
                var path = paths[i];
                // Sequential, so a blank or unknown path throws and the rest of the list is not
                // processed.
                await UnloadCatalog(path, sharedCatalogs, cancellationToken);
            }
        }

        #endregion
        // ------------------------------------------------ //

        #endregion
        // ================================================================ //
        #region <<---- INTERFACE IMPL ---->>

        public void Dispose()
        {
            // Each instance removes its map from Addressables, including ones already
            // unregistered, before the table is emptied.
            foreach(var instance in _availableCatalogs.Values)
                instance.Dispose();
                
            _availableCatalogs.Clear();
        }

        #endregion
        // ================================================================ //
    }
}
