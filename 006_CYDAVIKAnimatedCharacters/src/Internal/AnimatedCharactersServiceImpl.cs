/*
 * Registry of character resolvers keyed by each resolver's AddressableKey. Registration rejects a
 * key that is already present, removal rejects an absent key, and lookup returns null for an
 * unknown key. Each of these cases logs a warning instead of throwing. Dispose empties and drops
 * the dictionary, after which the owning service stops forwarding calls.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.AnimatedCharacters.Resolvers;
using UnityEngine;

namespace CYDAVIK.AnimatedCharacters.Internal
{
    internal sealed class AnimatedCharactersServiceImpl : IDisposable
    {
        Dictionary<string, ICharacterResolver> _activeCharacterResolvers;

        internal AnimatedCharactersServiceImpl()
        {
            _activeCharacterResolvers = new Dictionary<string, ICharacterResolver>();
        }


        internal void RegisterCharacterResolver(ICharacterResolver characterResolver)
        {
            // The first resolver under a key stays, and a later one with the same key is ignored.
            // A null key makes the dictionary throw ArgumentNullException.
            if (_activeCharacterResolvers.ContainsKey(characterResolver.AddressableKey))
            {
                Debug.LogWarning(
                    $"Invalid Character Addressable Key: {characterResolver.AddressableKey} - Kay already registered");
                return;
            }
            
            _activeCharacterResolvers.Add(characterResolver.AddressableKey, characterResolver);
        }


        internal void DeRegisterCharacterResolver(ICharacterResolver characterResolver)
        {
            if (_activeCharacterResolvers.ContainsKey(characterResolver.AddressableKey) == false)
            {
                Debug.LogWarning(
                    $"Invalid Character Addressable Key: {characterResolver.AddressableKey} - Kay not registered");
                return;
            }

            // Removal goes by key only, so it drops whatever resolver is stored under that key.
            _activeCharacterResolvers.Remove(characterResolver.AddressableKey);
        }


        internal ICharacterResolver GetCharacterResolver(string addressableKey)
        {
            // Keys compare case-sensitively with the default string comparer.
            if (_activeCharacterResolvers.ContainsKey(addressableKey))
            {
                return _activeCharacterResolvers[addressableKey];
            }
            
            Debug.LogWarning(
                $"Invalid Character Addressable Key: {addressableKey} - Kay not registered");
            
            return null;
        }


        public void Dispose()
        {
            _activeCharacterResolvers.Clear();
            _activeCharacterResolvers = null;
        }
    }
}
