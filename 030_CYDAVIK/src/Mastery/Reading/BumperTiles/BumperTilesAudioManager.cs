/*
 * Wraps the injected game audio service so that callers can play or stop a sound by name,
 * optionally filling a placeholder in that name, and can chain an optional wait before and after a
 * sound into one promise. The random excited sound draws from a shuffled pool of the five
 * TileExcited names kept between calls, so the manager holds state for the life of the instance.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Promises.V1.Core.Exceptions;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Utilities;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    // /// <summary>
    // /// A class that manages the audio of the game (playing and waiting for sounds).
    // /// </summary>
    public class BumperTilesAudioManager : IBumperTilesAudioManager
    {
        [Inject] private IWaitPromiseService _waitPromiseService;
        [Inject] private IGameAudioService _audioManager;
        [Inject] private BumperTilesAudio _audioKeys;
        
        /// <summary>
        /// Loses one entry per PlayExcitedSFX call and is refilled with all five names only once it
        /// is empty.
        /// </summary>
        private readonly List<string> _excitedKeys = new List<string>();

        /// <summary>
        /// Example: on the first call the pool is empty, so five names are added and shuffled, the
        /// first is played and removed, and four remain; the sixth call refills the pool. Each name
        /// plays once per five calls, though a name can play last in one cycle and first in the
        /// next.
        /// </summary>
        public IPromise PlayExcitedSFX()
        {
            if (_excitedKeys.Count == 0)
            {
                _excitedKeys.Add(_audioKeys.TileExcited1);
                _excitedKeys.Add(_audioKeys.TileExcited2);
                _excitedKeys.Add(_audioKeys.TileExcited3);
                _excitedKeys.Add(_audioKeys.TileExcited4);
                _excitedKeys.Add(_audioKeys.TileExcited5);
                CollectionUtilities.Shuffle(_excitedKeys);
            }

            var promise = _audioManager.Play(_excitedKeys[0]);
            _excitedKeys.RemoveAt(0);
            return promise;
        }

        public IPromise Play(string soundName, string variable = "")
        {
            return _audioManager.Play(CombineSoundName(soundName, variable));
        }

        public void Stop(string soundName, string variable = "")
        {
            _audioManager.Stop(CombineSoundName(soundName, variable), true);
        }

        public IPromise PlayWithDelays(string soundName, string variable = "", float delay = 0f,
            float waitAfter = .25f)
        {
            var promises = new List<Func<IPromise>>();

            // A zero or negative delay adds no wait step. Each wait is built inside a factory, and
            // a cancel request on its promise is forwarded to the wait promise it runs.
            if (delay > 0)
            {
                promises.Add(() =>
                {
                    var waitPromise = _waitPromiseService.Create(delay);
                    var promise = waitPromise.Run();
                    promise.CancelRequested += (e, x) =>
                    {
                        waitPromise.Cancel(new PromiseException());
                    };

                    return promise;
                });
            }
            promises.Add(() => _audioManager.Play(CombineSoundName(soundName, variable)));
            if (waitAfter > 0)
            {
                promises.Add(() =>
                {
                    var waitPromise = _waitPromiseService.Create(waitAfter);
                    var promise = waitPromise.Run();
                    promise.CancelRequested += (e, x) =>
                    {
                        waitPromise.Cancel(new PromiseException());
                    };

                    return promise;
                });
            }
            return PromiseUtilities.Sequence( promises );
        }

        /// <summary>
        /// Example: "Tile_{0}" with "b" gives "Tile_b". A null or empty variable returns the name
        /// untouched, so a name is only passed to string.Format when a variable is given.
        /// </summary>
        private string CombineSoundName(string soundName, string variable = "")
        {
            if (string.IsNullOrEmpty(variable))
            {
                return soundName;
            }
            return string.Format(soundName, variable);
        }
    }
}
