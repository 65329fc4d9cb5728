/*
 * Plays one teacher-audio clip through the injected audio service and fades in each build-time
 * highlight once playback passes its timestamp, like a read-along. Initialize resets the
 * highlights. StartTask runs the playback loop until the clip reports completion or the page's
 * token is cancelled. Pause and Resume forward to the playing sound, and Cancel and EndTask fade
 * every highlight off again. Dispose stops the sound and releases the loaded clip.
 */
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesCommon.Services;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Zenject;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class AutoHighlightTextBox : TextBox
    {
        [Inject] private ITemplatesAudioService _audioService;

        [Header("Filled at Build Time")]

        [SerializeField]
        private AssetReferenceT<AudioClip> _audioClip;

        [SerializeField]
        private List<ReadingHighlight> _highlights;

        private SoundPlayInstance _soundplayInstance;

        public override UniTask Initialize()
        {
            // Disable all highlights until they are needed
            foreach (var highlight in _highlights)
            {
                highlight.Initialize();
            }

            return UniTask.CompletedTask;
        }

        public async override UniTask StartTask()
        {
            try
            {
                await base.StartTask();
                // Position of the next highlight still hidden. The inner loop stops at the first
                // highlight not yet due, so _highlights must be sorted by TimeStamp. For example,
                // stamps 0.5, 1.2 and 3.0 at audio time 1.3 fade on the first two and leave index
                // at 2.
                var index = 0;
                // Set by the completion listener and read by the loop on its next check.
                var soundComplete = false;

                CancellationToken.Token.ThrowIfCancellationRequested();
                _soundplayInstance = await _audioService.PlayAudio(_audioClip, MixerGroupNames.TeacherAudio, cancellationToken: CancellationToken.Token);

                // If no sound instance comes back, no highlight is shown and the task just ends.
                if (_soundplayInstance != null)
                {
                    _soundplayInstance.AddSoundCompleteListener(soundInstance =>
                    {
                        soundComplete = true;
                    });

                    do
                    {
                        CancellationToken.Token.ThrowIfCancellationRequested();

                        for (var i = index; i < _highlights.Count; i++)
                        {
                            if (_highlights[i].TimeStamp < _soundplayInstance.Time)
                            {
                                _highlights[i].FadeOn();
                                index++;
                            }
                            else
                            {
                                break;
                            }
                        }

                        // Waits one frame so the poll doesn't block, and lets cancellation be
                        // checked every frame.
                        await UniTask.Yield();
                    } while (!soundComplete);
                }
            }
            catch (Exception e)
            {
                // Cancellation is the normal way this task is stopped, so only other exceptions
                // are logged.
                if (e is OperationCanceledException == false)
                {
                    Debug.LogError(e);
                }
            }                                          
        }

        public override void Pause()
        {
            _soundplayInstance?.Pause();
        }

        public override void Resume()
        {
            _soundplayInstance?.UnPause();
        }

        public async override UniTask Cancel()
        {
            base.Cancel();
            _soundplayInstance?.Stop();
            await HideHighlights();
        }

        public async override UniTask EndTask()
        {
            await base.EndTask();
            await HideHighlights();
        }

        /// <summary>
        /// Starts every fade at once and waits for all of them, so this takes as long as the
        /// slowest fade.
        /// </summary>
        private async UniTask HideHighlights()
        {
            var tasks = new List<UniTask>();
            foreach (var highlight in _highlights)
            {
                tasks.Add(highlight.FadeOff());
            }

            await UniTask.WhenAll(tasks);
        }

        public override void Dispose()
        {
            _audioService = null;
            // Releases the clip only if it was loaded.
            if (_audioClip.Asset != null)
            {
                _audioClip.ReleaseAsset();
            }
            _soundplayInstance?.Stop();
            _soundplayInstance = null;
            _highlights = null;

            base.Dispose();
        }
    }
}
