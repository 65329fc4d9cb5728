/*
 * Turns phoneme and word sound keys plus a variable into clip names, then plays, stops or measures
 * those clips through the injected audio service and sound bank locator. Each key maps to a format
 * template. The public overloads answer an empty variable with an already resolved promise, a
 * no-op or zero, and strip slashes from phoneme variables. They then hand off to private helpers
 * that fill the template with the variable. Play skips clips whose bank cannot be found, while
 * PlayWithDelays builds a sequence of an optional wait, the playback and an optional trailing
 * wait.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Exceptions;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public class PhonicsAssessmentToolAudioManager : IPhonicsAssessmentToolAudioManager
    {
        [Inject]
        private IWaitPromiseService _waitPromiseService;

        [Inject]
        private IGameAudioService _audioManager;

        [Inject]
        private IGameSoundBankLocator _soundBankLocator;

        /// <summary>
        /// Templates for phoneme clip names, where {0} receives the phoneme with slashes removed:
        /// "/a/" under Normal becomes blurt_phoneme_a. A key missing from this map throws
        /// KeyNotFoundException on lookup.
        /// </summary>
        private Dictionary<PhonemeSoundKeys, string> _phonemeSoundKeyStringIds = new Dictionary<PhonemeSoundKeys, string>()
        {
            {PhonemeSoundKeys.Normal, "blurt_phoneme_{0}"},
            {PhonemeSoundKeys.Elongated, "blurt_phoneme_elongated_{0}"},
            {PhonemeSoundKeys.ElongatedNasal, "blurt_phoneme_elongated_nasalized_{0}"}
        };
        
        /// <summary>
        /// Templates for word clip names, where {0} receives the word unchanged: "cat" under
        /// Exclamatory becomes tile_exclamatory_cat.
        /// </summary>
        private Dictionary<WordSoundKeys, string> _wordSoundKeyStringIds = new Dictionary<WordSoundKeys, string>()
        {
            {WordSoundKeys.Exclamatory, "tile_exclamatory_{0}"},
            {WordSoundKeys.Elongated, "tile_elongated_{0}"},
            {WordSoundKeys.PartiallyBlended, "tile_partially_blended_{0}"}
        };
        
        /// <summary>
        /// A null or empty word yields an already resolved promise with no lookup. Otherwise the
        /// formatted clip goes through the shared private Play.
        /// </summary>
        public IPromise Play(WordSoundKeys key, string variable)
        {
            if (string.IsNullOrEmpty(variable))
            {
                return Promise.Resolved();
            }

            return Play(_wordSoundKeyStringIds[key], variable);
        }

        public IPromise Play(PhonemeSoundKeys key, string variable)
        {
            string processedVariable = variable;
            if (!string.IsNullOrEmpty(processedVariable))
            {
                // Removes every slash, not just the outer ones, so "/sh/" becomes "sh" before
                // formatting.
                processedVariable = processedVariable.Replace("/", "");
            }
            else
            {
                return Promise.Resolved();
            }
            
            return Play(_phonemeSoundKeyStringIds[key], processedVariable);
        }

        /// <summary>
        /// Looks up the bank that holds the formatted clip and plays the clip only when a bank is
        /// found. Otherwise it resolves at once, so callers chaining on the promise still continue.
        /// </summary>
        private IPromise Play(string soundName, string variable)
        {
            if (string.IsNullOrEmpty(soundName))
            {
                Debug.LogError($"{soundName} is empty");
                return Promise.Resolved();
            }
            
            string combinedSoundName = CombineSoundName(soundName, variable);
            string bank = _soundBankLocator.GetBankWithSound(combinedSoundName);
            
            if (string.IsNullOrEmpty(bank))
            {
                return Promise.Resolved();
            }
            
            return _audioManager.Play(combinedSoundName);
        }

        public void Stop(WordSoundKeys key, string variable)
        {
            if (string.IsNullOrEmpty(variable))
            {
                return;
            }
         
            Stop(_wordSoundKeyStringIds[key], variable);
        }
     
        /// <summary>
        /// Like Play, this removes slashes, so a slashed phoneme builds the clip name that was
        /// played.
        /// </summary>
        public void Stop(PhonemeSoundKeys key, string variable)
        {
            if (string.IsNullOrEmpty(variable))
            {
                return;
            }
         
            Stop(_phonemeSoundKeyStringIds[key], variable.Replace("/", ""));
        }

        /// <summary>
        /// Unlike Play, no bank lookup is made before asking the audio service to stop the
        /// formatted clip.
        /// </summary>
        private void Stop(string soundName, string variable)
        {
            if (string.IsNullOrEmpty(soundName))
            {
                return;
            }
         
            _audioManager.Stop(CombineSoundName(soundName, variable), true);
        }

        /// <summary>
        /// By default there is no wait before playback and a 0.25-second wait after it. An empty
        /// word resolves at once and skips both waits.
        /// </summary>
        public IPromise PlayWithDelays(WordSoundKeys key, string variable = "", float delay = 0f,
            float waitAfter = 0.25f)
        {
            if (string.IsNullOrEmpty(variable))
            {
                return Promise.Resolved();
            }

            return PlayWithDelays(_wordSoundKeyStringIds[key], variable, delay, waitAfter);
        }

        public IPromise PlayWithDelays(PhonemeSoundKeys key, string variable = "", float delay = 0f, 
            float waitAfter = 0.25f)
        {
            string processedVariable = variable;
            if (!string.IsNullOrEmpty(processedVariable))
            {
                processedVariable = processedVariable.Replace("/", "");
            }
            else
            {
                return Promise.Resolved();
            }

            return PlayWithDelays(_phonemeSoundKeyStringIds[key], processedVariable, delay, waitAfter);
        }

        private IPromise PlayWithDelays(string soundName, string variable, float delay = 0f,
            float waitAfter = 0.25f)
        {
            if (string.IsNullOrEmpty(soundName))
            {
                return Promise.Resolved();
            }
            
            // Holds factories rather than started promises, so no wait or playback begins until
            // Sequence invokes its factory.
            List<System.Func<IPromise>> promises = new List<System.Func<IPromise>>();
            
            // A non-positive delay adds no step. With delay 0 and waitAfter 0.25 the list holds
            // the playback, then one 0.25-second wait.
            if (delay > 0f)
            {
                promises.Add(() =>
                {
                    IWaitPromise waitPromise = _waitPromiseService.Create(delay);
                    var waitPromiseRun = waitPromise.Run();
                    // Forwards a cancel request on the returned promise to the wait object, which
                    // is cancelled with a PromiseException.
                    waitPromiseRun.CancelRequested += (sender, args) =>
                    {
                        waitPromise.Cancel(new PromiseException());
                    };
                    return waitPromiseRun;
                });
            }
            promises.Add(() =>
            {
                // Unlike the private Play, this calls the audio service without first checking
                // that a bank holds the clip.
                return _audioManager.Play(CombineSoundName(soundName, variable));
            });
            if (waitAfter > 0f)
            {
                promises.Add(() =>
                {
                    IWaitPromise waitPromise =  _waitPromiseService.Create(waitAfter);
                    var waitPromiseRun = waitPromise.Run();
                    waitPromiseRun.CancelRequested += (sender, args) =>
                    {
                        waitPromise.Cancel(new PromiseException());
                    };
                    return waitPromiseRun;
                });
            }
            return PromiseUtilities.Sequence(promises);
        }

        /// <summary>
        /// With no variable the template is returned as it is, braces included. Otherwise
        /// string.Format fills {0}, so tile_elongated_{0} with "cat" gives tile_elongated_cat.
        /// </summary>
        private string CombineSoundName(string soundName, string variable = "")
        {
            if (string.IsNullOrEmpty(variable))
            {
                return soundName;
            }

            return string.Format(soundName, variable);
        }

        /// <summary>
        /// Returns 0 for an empty phoneme. Otherwise it strips slashes as Play does, so the
        /// duration is measured on the same clip name Play would start.
        /// </summary>
        public float GetSoundClipDuration(PhonemeSoundKeys key, string variable)
        {
            string processedVariable = variable;
            if (!string.IsNullOrEmpty(processedVariable))
            {
                processedVariable = processedVariable.Replace("/", "");
            }
            else
            {
                return 0;
            }
            
            return GetSoundClipDuration(CombineSoundName(_phonemeSoundKeyStringIds[key], processedVariable));
        }
        
        public float GetSoundClipDuration(WordSoundKeys key, string variable)
        {
            if (string.IsNullOrEmpty(variable))
            {
                return 0;
            }

            return GetSoundClipDuration(CombineSoundName(_wordSoundKeyStringIds[key], variable));
        }

        /// <summary>
        /// Returns 0 when no bank holds the clip or the bank is not loaded. Otherwise it reads the
        /// clip length, in seconds, from the sound found in the loaded bank.
        /// </summary>
        private float GetSoundClipDuration(string clipName)
        {
            string soundBank = _soundBankLocator.GetBankWithSound(clipName);
            if (string.IsNullOrEmpty(soundBank))
            {
                return 0;
            }
            IGameSoundBank bank = _soundBankLocator.GetLoadedBank(soundBank);
            if (bank == null)
            {
                return 0;
            }
            IGameSound sound = bank.GetSound(clipName, out IGameSoundConfig soundConfig);
            // Goes by the length of the sound's AudioSource clip.
            return sound.AudioSource.clip.length;
        }

    }
}
