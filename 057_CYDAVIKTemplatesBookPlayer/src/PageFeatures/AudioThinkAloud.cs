/*
 * Runs an end-of-page think-aloud. It scales a panel in, moves the mixer to the UIFocus snapshot,
 * plays clip A while the speaking image's mouth and the spectrum bars follow the audio, switches
 * to the listening image for two seconds, then plays clip B. Afterwards it restores the Normal
 * snapshot and scales the panel out. Pause, Resume and Cancel act on the shared
 * _soundplayInstance, the clip most recently started. The base CancellationToken stops the sample
 * loop and the wait, and any exception, cancellation included, still restores the snapshot and
 * awaits EndTask.
 */
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesCommon.Services;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class AudioThinkAloud : EndOfPageFeature
    {
        [Inject] ITemplatesAudioService _templatesAudioService;
        [Inject] AudioService.AudioService _audioService;
        protected override bool CanRepeat => true;

        private const float _scaleSpeed = 0.25f;
        /// <summary>
        /// An average spectrum value above this shows the open-mouth sprite; at or below it, the
        /// closed sprite is shown.
        /// </summary>
        private const float _mouthFlapThreshold = 0.0003f;
        private const float _barMinHeight = 15f;
        private const float _barMaxHeight = 50f;
        /// <summary>
        /// The extra factor of 3 lets quiet audio move the bars; any sample above one third already
        /// targets more than 50 and is clamped.
        /// </summary>
        private const float _barScaleFactor = 3f;
        /// <summary>
        /// The fraction used in the per-frame lerp: each update moves a bar a quarter of the way
        /// toward its target, which smooths out jumps.
        /// </summary>
        private const float _barGrowthSpeed = 0.25f;
        private const float _nanoTransitionSpeed = 0.7f;
        /// <summary>
        /// Whole seconds; NanoWaitAndListen multiplies this by 1000 for UniTask.Delay, which takes
        /// milliseconds.
        /// </summary>
        private const int _nanoWaitTimeInSeconds = 2;
        private const float _backgroundMusicFadeTime = 0.5f;
        /// <summary>
        /// Null until the first PlayAudio call returns; it keeps pointing at the last clip after
        /// that clip ends.
        /// </summary>
        private SoundPlayInstance _soundplayInstance;

        [SerializeField] GameObject _thinkAloud;

        #region Nano Think Aloud References
        [SerializeField] Image _nanoListening;
        [SerializeField] Image _nanoSpeaking;
        [SerializeField] Sprite _nanoMouthOpen;
        [SerializeField] Sprite _nanoMouthClosed;
        #endregion
        /// <summary>
        /// Bar i is driven by spectrum sample i, so this array can hold at most 64 bars, the length
        /// of the sample buffer.
        /// </summary>
        [SerializeField] RectTransform[] _bars;

        #region Footer Audio
        [Header("Filled at Build Time")]
        [SerializeField] AssetReferenceT<AudioClip> _audioClipA;
        [SerializeField] AssetReferenceT<AudioClip> _audioClipB;
        #endregion

        Tweener _fadeTween;

        public override UniTask Initialize()
        {
            base.Initialize();
            // Zero scale is the starting point for the DOScale(1) pop-in in StartTask and the
            // state that EndTask's DOScale(0) returns to.
            _thinkAloud.transform.localScale = Vector3.zero;
            Hide(false);
            return UniTask.CompletedTask;
        }
        public override async UniTask StartTask()
        {
            await base.StartTask();

            try
            {
                ToggleInteractivity(false);
                // Both exit paths transition back to Normal over the same 0.5 s.
                _audioService.TransitionToSnapshot(Snapshots.UIFocus, _backgroundMusicFadeTime);

                // The 0.25 s pop-in is awaited fully before clip A starts.
                await _thinkAloud.transform.DOScale(1, _scaleSpeed).AsyncWaitForCompletion();
                await PlayAndVisualizeAudio(_audioClipA);
                await NanoWaitAndListen();
                await PlayAndVisualizeAudio(_audioClipB);

                // Normal is restored here on success. If an exception reaches the catch block, the
                // snapshot is restored there and EndTask is awaited.
                _audioService.TransitionToSnapshot(Snapshots.Normal, _backgroundMusicFadeTime);
                await EndTask();
            }
            catch (Exception e)
            {
                // Cancellation arrives as OperationCanceledException from
                // ThrowIfCancellationRequested or from the delay, so only other errors are logged.
                if (e is not OperationCanceledException)
                {
                    Debug.LogError(e);
                }
                _audioService.TransitionToSnapshot(Snapshots.Normal, _backgroundMusicFadeTime);
                await EndTask();
            }
        }

        public override void Pause()
        {
            // Null-conditional because Pause can arrive before the first clip has been returned.
            _soundplayInstance?.Pause();
            base.Pause();
        }

        public override void Resume()
        {
            _soundplayInstance?.UnPause();
            base.Resume();
        }

        public override async UniTask Cancel()
        {
            // Stops the current clip before the base cancel runs.
            _soundplayInstance?.Stop();
            await base.Cancel();
        }

        public override async UniTask EndTask()
        {
            // The panel shrinks over 0.25 s before the base end logic runs.
            await _thinkAloud.transform.DOScale(0, _scaleSpeed).AsyncWaitForCompletion();
            ToggleInteractivity(false);
            await base.EndTask();
        }

        private void UpdateMouthFlaps(float sampleAverage)
        {
            // For example, an average of 0.0005 opens the mouth, while 0.0001 closes it.
            var mouthToSet = sampleAverage > _mouthFlapThreshold ? _nanoMouthOpen : _nanoMouthClosed;
            _nanoSpeaking.sprite = mouthToSet;
        }

        private void UpdateAudioBars(float[] samples)
        {
            for (int i = 0; i < _bars.Length; ++i)
            {
                // Reading the current height each frame lets the lerp below continue from where
                // the previous frame left off.
                Vector2 currentSize = _bars[i].GetComponent<RectTransform>().rect.size;
                // Worked example: with a current height of 15 and a sample of 0.1, the target is
                // 15 + 0.1 × 35 × 3 = 25.5; a lerp of 0.25 gives 17.625, which lies inside 15 to
                // 50 and is kept.
                var newBarHeight = Mathf.Clamp(Mathf.Lerp(
                        currentSize.y,
                        _barMinHeight + samples[i] * (_barMaxHeight - _barMinHeight) * _barScaleFactor,
                        _barGrowthSpeed),
                    _barMinHeight,
                    _barMaxHeight);

                currentSize.y = newBarHeight;
                // Only the height changes; the width is written back from the current rect size.
                _bars[i].GetComponent<RectTransform>().sizeDelta = currentSize;
            }
        }

        private async UniTask PlayAndVisualizeAudio(AssetReferenceT<AudioClip> audioClip)
        {
            // Reused for every frame of this clip; each GetSpectrumData call fills it, and
            // UpdateAudioBars reads it by bar index.
            float[] audioSamples = new float[64];

            // Captured by the completion listener below, which sets it to true when the clip
            // finishes.
            bool soundComplete = false;
            // The instance replaces the previous one, so for clip B it points away from clip A.
            _soundplayInstance = await _templatesAudioService.PlayAudio(audioClip, cancellationToken: CancellationToken.Token);
            // If PlayAudio returns null, no listener is added and soundComplete never becomes
            // true. The loop below then exits after one pass.
            _soundplayInstance?.AddSoundCompleteListener((SoundPlayInstance soundInstance) =>
            {
                soundComplete = true;
            });

            // A do-while, so at least one frame of visuals is processed even if the clip is
            // already done.
            do
            {
                // When the instance is null the buffer keeps its previous contents, which are
                // zeros on the first pass.
                _soundplayInstance?.GetSpectrumData(audioSamples, 0, FFTWindow.Rectangular);
                var average = audioSamples.Average();
                UpdateMouthFlaps(average);
                UpdateAudioBars(audioSamples);
                await UniTask.Yield();
                // Checked after each yield, so cancellation ends the loop within one frame even
                // while audio is still playing.
                CancellationToken.Token.ThrowIfCancellationRequested();
            }
            while (!soundComplete && _soundplayInstance != null);
        }

        private async UniTask NanoWaitAndListen()
        {
            // These two fades run together over 0.7 s and neither is awaited, so the 2 s delay
            // starts at once.
            _nanoSpeaking.DOFade(0, _nanoTransitionSpeed);
            _nanoListening.DOFade(1, _nanoTransitionSpeed);

            // A fixed 2 s pause that Cancel ends early; it ignores Pause.
            await UniTask.Delay(_nanoWaitTimeInSeconds * 1000, cancellationToken: CancellationToken.Token);

            _nanoSpeaking.DOFade(1, _nanoTransitionSpeed);
            // Only this fade is awaited; it matches the length of the speaking fade-in started
            // just before, so both finish before clip B plays.
            await _nanoListening.DOFade(0, _nanoTransitionSpeed).AsyncWaitForCompletion();
        }
    }
}
