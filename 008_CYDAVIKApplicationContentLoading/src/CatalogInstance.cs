/*
 * Wraps one Addressables ResourceLocationMap from a loaded content catalog, together with a shared
 * flag. IsLoaded asks Addressables whether this exact map is currently registered. That lets the
 * loader unregister the map and later register it again without reading the catalog a second time.
 * Dispose unregisters the map and then drops the reference.
 */
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using System.Linq;
using System;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.ApplicationContentLoading
{
    [Serializable]
    internal class CatalogInstance : IDisposable
    {
        // ================================================================ //
        #region <<---- PROPERTIES ---->>

        internal ResourceLocationMap ResourceLocationMap { get; private set; }
        internal bool SharedCatalog { get; private set; }
        /// <summary>
        /// Membership test against Addressables' live locator list. It turns false after
        /// UnloadResourceLocationMap, while the map object is still kept here.
        /// </summary>
        internal bool IsLoaded => Addressables.ResourceLocators.Contains(ResourceLocationMap);
        internal bool FlagForRemoval { get; private set; }

        #endregion
        // ================================================================ //
        #region <<---- METHODS ---->>

        internal async void RemoveAllAssetsFromMemory()
        {
            // Unregisters only when FlagForRemoval is set; otherwise the call does nothing.
            if (FlagForRemoval)
            {
                UnloadResourceLocationMap();
            }
        }

        internal void UnloadResourceLocationMap()
        {
            Addressables.RemoveResourceLocator(ResourceLocationMap);
        }

        #endregion
        // ================================================================ //
        #region <<---- CTORS ---->>

        internal CatalogInstance(ResourceLocationMap resourceLocationMap, bool sharedCatalog)
        {
            ResourceLocationMap = resourceLocationMap;
            SharedCatalog = sharedCatalog;
        }

        #endregion
        // ================================================================ //
        #region <<---- INTERFACE ---->>

        public void Dispose()
        {
            UnloadResourceLocationMap();
            ResourceLocationMap = null;
        }

        #endregion
        // ================================================================ //
    }

}
