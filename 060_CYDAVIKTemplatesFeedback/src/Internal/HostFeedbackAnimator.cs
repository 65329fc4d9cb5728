/*
 * Plays a host character's animation triggers one per call, cycling through an order shuffled once
 * at construction. The character resolver is fetched by addressable key on first use and cached;
 * while the lookup returns null, each call finishes without playing and tries again on the next.
 */
using System;
using System.Linq;
using CYDAVIK.AnimatedCharacters;
using CYDAVIK.AnimatedCharacters.Resolvers;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.TemplatesFeedback.Internal
{
    internal sealed class HostFeedbackAnimator : IDisposable
    {
        private ICharacterResolver     _characterResolver;
        private AnimatedCharactersService  _animatedCharactersService;

        private readonly string[] _animationKeys;
        private readonly string   _addressableKey;

        private int _animationIt;

        internal HostFeedbackAnimator(string addressableKey, string[] availableAnimationTriggers, AnimatedCharactersService animatedCharactersService)
        {
            _animationKeys = RandomizeAnimations(availableAnimationTriggers);
            _animatedCharactersService = animatedCharactersService;

            _addressableKey = addressableKey;
        }

        internal async UniTask PlayHostAnimation()
        {
            if (_characterResolver == null)
            {
                _characterResolver = _animatedCharactersService.GetCharacterResolver(_addressableKey);
            }
            
            if (_characterResolver == null)
            {
                await UniTask.CompletedTask;
                return;
            }
            
            // Modulo wraps the index: with three keys, successive calls play positions
            // 0,1,2,0,1,2; an empty trigger array makes this throw.
            string currentAnimation = _animationKeys[_animationIt % _animationKeys.Length];
            await _characterResolver.Character.ActivateSequence(currentAnimation);

            // Advanced only after the sequence completes, so a play that throws repeats the same
            // key next time.
            _animationIt++;
        }

        public void Dispose()
        {
            _characterResolver = null;
            _animatedCharactersService = null;
        }
        
        private static string[] RandomizeAnimations (string[] animations)
        {
            // Sorting by a fresh random number per element yields a shuffled copy, leaving the
            // input array untouched.
            Random randomNumber = new Random();
            // Shuffle the array
            return animations.OrderBy(x => randomNumber.Next()).ToArray();
        }

    }
}
