/*
 * Resolves a full type name to a Type by scanning the loaded assemblies, caching each answer,
 * found or not, in a static dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace CYDAVIK.GameSdk.V1.Utilities
{
    public static class TypeLookupUtilities
    {
        private static Dictionary<string, Type> _cachedType = new Dictionary<string, Type>();
        private static Assembly[] _assemblies;

        public static Type FindTypeInAssemblies (string typeName)
        {
            // Null or empty names return null without being cached.
            if (string.IsNullOrEmpty(typeName)) return null;

            if (_cachedType.ContainsKey(typeName))
            {
                return _cachedType[typeName];
            }
            
            // The assembly list is captured once, on the first uncached lookup, so assemblies
            // loaded after that are never scanned.
            if (_assemblies == null)
            {
                _assemblies = AppDomain.CurrentDomain.GetAssemblies();
            }
            
            foreach (var assembly in _assemblies)
            {
                foreach (var type in assembly.GetTypes())
                {
                    if (type.FullName == typeName)
                    {
                        _cachedType.Add(typeName, type);
                        return type;
                    }
                }
            }
            
            // Misses are cached as null, so a repeated unknown name returns at once without
            // another scan.
            _cachedType.Add(typeName, null);
            return null;
        }
    }
}
