using System;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Audio.Models
{
    /// <summary>
    /// A sound started by PlayImmediately: its playing sound and the promise that settles when it
    /// ends. One made from an exception holds no sound (empty name, no source) and a failed promise,
    /// the failure logged.
    /// </summary>
    public class GameSoundPromise
    {
        private readonly RuntimeGameSound _runtimeGameSound;

        public GameSoundPromise(RuntimeGameSound runtimeGameSound, ILogService logService, IReadingActivityService activityService)
        {
            _runtimeGameSound = runtimeGameSound;
            CompletedPromise = runtimeGameSound.Completed;
        }

        public GameSoundPromise(Exception exception, ILogService logService, IReadingActivityService activityService)
        {
            _runtimeGameSound = RuntimeGameSound.Empty;
            logService.Fatal(exception.Message);
            CompletedPromise = Promise.Failed(exception);
        }

        public IPromise CompletedPromise { get; }
        public PromiseState State => CompletedPromise.State;
        public string SoundName => _runtimeGameSound.IsEmpty() ? string.Empty : _runtimeGameSound.Sound.SoundName;
        public AudioSource AudioSource => _runtimeGameSound.IsEmpty() ? null : _runtimeGameSound.Sound.AudioSource;

        public float Pitch
        {
            get => _runtimeGameSound.IsEmpty() ? 1f : _runtimeGameSound.Sound.Pitch;
            set
            {
                if (!_runtimeGameSound.IsEmpty())
                {
                    _runtimeGameSound.Sound.Pitch = value;
                }
            }
        }
    }
}
