/*
 * Resolves the game assets, shared assets and game code versions for an activity id. Concrete
 * classes that implement IGameVersionProvider are found by scanning every loaded assembly, created
 * with their parameterless constructors, and keyed by the id each one reports. All three getters
 * share that lazily built dictionary. An unknown id falls back to the caller's default.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.GameSdk.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Core
{
    public class GameVersionService : IGameVersionService
    {
        private Dictionary<string, IGameVersionProvider> _versionCache;

        private Dictionary<string, IGameVersionProvider> VersionCache
        {
            get
            {
                // Whichever getter runs first builds the cache. It is never rebuilt afterwards, so
                // providers in assemblies loaded later are not seen.
                if (_versionCache == null)
                {
                    UpdateVersionCache();
                }

                return _versionCache;
            }
        }

        public string GetGameAssetsVersion(string cid, string defaultVersion = null)
        {
            // An unknown cid returns defaultVersion, which is null unless the caller passes one.
            // For example, GetGameCodeVersion("x", "1.0") with no provider for "x" returns "1.0".
            if (!VersionCache.ContainsKey(cid))
            {
                return defaultVersion;
            }

            return VersionCache[cid].GetGameAssetsVersion();
        }

        public string GetSharedAssetsVersion(string cid, string defaultVersion = null)
        {
            if (!VersionCache.ContainsKey(cid))
            {
                return defaultVersion;
            }

            return VersionCache[cid].GetSharedAssetsVersion();
        }

        public string GetGameCodeVersion(string cid, string defaultVersion = null)
        {
            if (!VersionCache.ContainsKey(cid))
            {
                return defaultVersion;
            }

            return VersionCache[cid].GetGameCodeVersion();
        }

        private void UpdateVersionCache()
        {
            _versionCache = new Dictionary<string, IGameVersionProvider>();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                var assemblyTypes = assembly.GetTypes();
                foreach (var type in assemblyTypes)
                {
                    // Abstract classes, or classes without a parameterless constructor, pass this
                    // test but throw in CreateInstance. They are caught and logged below.
                    if (typeof(IGameVersionProvider).IsAssignableFrom(type) && type.IsClass)
                    {
                        try
                        {
                            var gameVersionProvider = (IGameVersionProvider) Activator.CreateInstance(type);
                            // When two providers report the same activity id, the one scanned
                            // later wins.
                            _versionCache[gameVersionProvider.GetActivityId()] = gameVersionProvider;
                        }
                        catch (Exception e)
                        {
                            // A provider that fails to load is skipped, so the scan of the
                            // remaining types goes on.
                            Debug.LogError(string.Format("Could not load IGameVersionProvider from type: {0} exception: {1}", type, e));
                        }
                    }
                }
            }
        }
    }
}
