/*
 * Public entry point for looking up character resolvers by addressable key. It forwards every call
 * to a private AnimatedCharactersServiceImpl that holds the registry. Resolvers add and remove
 * themselves through the internal Register and DeRegister calls, while outside code only reads
 * through GetCharacterResolver.
 */
using CYDAVIK.AnimatedCharacters.Internal;
using System;
using CYDAVIK.AnimatedCharacters.Resolvers;

namespace CYDAVIK.AnimatedCharacters
{
    public sealed class AnimatedCharactersService : IDisposable
    {
        AnimatedCharactersServiceImpl _animatedCharactersServiceImpl;

        public AnimatedCharactersService()
        {
            _animatedCharactersServiceImpl = new AnimatedCharactersServiceImpl();
        }

        public ICharacterResolver GetCharacterResolver(string addressableKey)
        {
            // After Dispose the impl is null, so this returns null instead of throwing.
            return _animatedCharactersServiceImpl?.GetCharacterResolver(addressableKey);
        }

        internal void RegisterCharacterResolver(ICharacterResolver characterResolver)
        {
            _animatedCharactersServiceImpl?.RegisterCharacterResolver(characterResolver);
        }

        internal void DeRegisterCharacterResolver(ICharacterResolver characterResolver)
        {
            _animatedCharactersServiceImpl?.DeRegisterCharacterResolver(characterResolver);
        }

        public void Dispose()
        {
            _animatedCharactersServiceImpl?.Dispose();
            // Nulling the impl turns later calls into no-ops, so none of them reach the impl's
            // cleared dictionary.
            _animatedCharactersServiceImpl = null;
        }
    }
}
