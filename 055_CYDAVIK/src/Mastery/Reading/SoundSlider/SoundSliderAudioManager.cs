/*
 * Wraps the game audio service for the sound-slider game. Play and Stop pass straight through, and
 * PlayWithDelays returns one promise covering an optional wait, the sound and an optional trailing
 * wait, built from the wait-promise service.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Interfaces;
using System;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    public class SoundSliderAudioManager : ISoundSliderAudioManager
    {
        [Inject] private IWaitPromiseService _waitPromiseService;
        [Inject] private IGameAudioService _audioManager;

        public IPromise Play(string soundName)
        {
            return _audioManager.Play(soundName);
        }

        public void Stop(string soundName)
        {
            _audioManager.Stop(soundName);
        }

        /// <summary>
        /// Each step is added as a lambda, so no wait or sound starts while the list is built. A
        /// wait step is left out when its time is zero or less; with the defaults (0, 0.25) the
        /// list is just the sound followed by a 0.25 s wait.
        /// </summary>
        public IPromise PlayWithDelays(string soundName, float delay = 0, float waitAfter = 0.25f)
        {
            var sequence = new List<Func<IPromise>>();
            if (delay > 0)
            {
                sequence.Add(() => _waitPromiseService.Run(delay));
            }
            sequence.Add(() => _audioManager.Play(soundName));
            if (waitAfter > 0)
            {
                sequence.Add(() => _waitPromiseService.Run(waitAfter));
            }
            return PromiseUtilities.Sequence(sequence);
        }
    }
}
