/*
 * Runs a page timer. Initialize loads the serialized start time into a Timer, and StartTask awaits
 * the timer and then ends the task. Pause, Resume, Cancel and Dispose pass through to the timer.
 * ResetTimer pauses the timer, sets it back to the start time, plays an addressable clip through
 * the injected audio service, and resumes the timer when the clip reports completion.
 */
using System;
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesCommon.Services;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Zenject;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class PageTimer : PageFeature
    {
        /// <summary>
        /// Set true by the first reset that passes the cancellation check. Nothing here clears it,
        /// so every later ResetTimer call returns at once.
        /// </summary>
        public bool ResetActiviated { get; private set; }
        /// <summary>
        /// True only while StartTask is awaiting the timer.
        /// </summary>
        public bool IsRunning { get; private set; }

        [SerializeField]
        private float _startTime;
        [SerializeField]
        private AssetReferenceT<AudioClip> _audioClip;

        [Inject]
        public ITemplatesAudioService _audioService;
        private Timer _timer = new Timer();
        
        /// <summary>
        /// Held so Cancel and Dispose can stop the reset sound; null until a reset has played one.
        /// </summary>
        private SoundPlayInstance _soundplayInstance;

        public override UniTask Initialize()
        {
            _timer.Initialize();
            _timer.SetTimer(_startTime);
            return UniTask.CompletedTask;
        }

        public override async UniTask StartTask()
        {
            base.StartTask();
            IsRunning = true;
            await _timer.StartTimer();
            IsRunning = false;
            EndTask();
        }

        public async UniTask ResetTimer()
        {
            if (ResetActiviated)
            {
                return;
            }

            try
            {
                // Checked before the flag is set, so a cancelled feature does not use up its one
                // reset.
                CancellationToken.Token.ThrowIfCancellationRequested();
                ResetActiviated = true;
                var soundComplete = false;
                // The timer stays paused, back at the full start time, for as long as the clip
                // plays.
                _timer.PauseTimer();
                _timer.SetTimer(_startTime);
                _soundplayInstance = await _audioService.PlayAudio(_audioClip, cancellationToken: CancellationToken.Token);
                // This listener releases the wait loop below and restarts the paused timer.
                _soundplayInstance.AddSoundCompleteListener(soundInstance =>
                {
                    soundComplete = true;
                    _timer.ResumeTimer();
                });
                
                while (!soundComplete)
                {
                    await UniTask.Yield();
                }
            }
            catch (Exception e)
            {
                // On cancellation the timer is left paused. Any other error is logged and the
                // timer resumed so that it keeps counting.
                if (e is OperationCanceledException)
                {
                    return;
                }
                Debug.LogError(e);
                _timer.ResumeTimer();
            }
        }

        public override void Pause()
        {
            _timer.PauseTimer();
            base.Pause();
        }

        public override void Resume()
        {
            _timer.ResumeTimer();
            base.Resume();
        }

        public override async UniTask Cancel()
        {
            _timer.CancelTimer();
            _soundplayInstance?.Stop();
            
            base.Cancel();
        }

        public override async UniTask EndTask()
        {
            base.EndTask();
        }

        public override void Dispose()
        {
            _soundplayInstance?.Stop();
            _timer.CancelTimer();
            base.Dispose();
        }
    }
}
