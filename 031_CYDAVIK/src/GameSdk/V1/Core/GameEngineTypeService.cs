/*
 * Looks up a game engine type string by activity id. On first access it scans every loaded
 * assembly for classes that implement IGameEngineTypeProvider. It creates each one with its
 * parameterless constructor and keys it by the id the provider reports. Later calls reuse that
 * dictionary.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.GameSdk.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Core
{
    public class GameEngineTypeService : IGameEngineTypeService
    {
        private Dictionary<string, IGameEngineTypeProvider> _gameEngineTypeCache;

        private Dictionary<string, IGameEngineTypeProvider> GameEngineTypeCache
        {
            get
            {
                // Built lazily on first use and never rebuilt, so assemblies loaded after the
                // first lookup are not scanned.
                if (_gameEngineTypeCache == null)
                {
                    UpdateGameEngineTypeCache();
                }

                return _gameEngineTypeCache;
            }
        }

        public string GetGameEngineType(string cid)
        {
            // An id with no provider throws KeyNotFoundException here, because there is no
            // fallback as there is in GameVersionService.
            return GameEngineTypeCache[cid].GetGameEngineType();
        }

        private void UpdateGameEngineTypeCache()
        {
            _gameEngineTypeCache = new Dictionary<string, IGameEngineTypeProvider>();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                var assemblyTypes = assembly.GetTypes();
                foreach (var type in assemblyTypes)
                {
                    // IsClass excludes interfaces and structs. Abstract classes or classes without
                    // a parameterless constructor pass this check, but they throw in
                    // CreateInstance and are only logged.
                    if (typeof(IGameEngineTypeProvider).IsAssignableFrom(type) && type.IsClass)
                    {
                        try
                        {
                            var gameEngineTypeProvider = (IGameEngineTypeProvider) Activator.CreateInstance(type);
                            // When two providers report the same id, the one scanned later
                            // replaces the earlier one.
                            _gameEngineTypeCache[gameEngineTypeProvider.GetActivityId()] = gameEngineTypeProvider;
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Could not load IGameEngineTypeProvider from type: " + type);
                            Debug.LogError(e);
                        }
                    }
                }
            }
        }
    }
}
