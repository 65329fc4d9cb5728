/*
 * Adapts the shared audio service for templates. Clips and sound configs are loaded either through
 * the addressable loader by key and labels, or from an asset reference, and are then handed to the
 * audio service to play. Each of the four play methods catches any exception, logs it and returns
 * null, so callers see null for a missing asset, a cancelled request or a failing service. The
 * UntilDone methods chain a play call with WaitUntilAudioIsDone, which turns the instance's
 * complete and stopped callbacks into an awaitable task.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Zenject;

namespace CYDAVIK.TemplatesCommon.Services
{
    public class TemplatesAudioService : ITemplatesAudioService
    {
        /// <summary>
        /// Plays the loaded assets. The loader below fetches key-based assets, while asset
        /// references load themselves.
        /// </summary>
        private AudioService.AudioService _audioService;
        private AddressableLoader _addressableLoader;

        /// <summary>
        /// Zenject calls this private constructor and supplies both dependencies, so instances come
        /// from the container.
        /// </summary>
        [Inject]
        private TemplatesAudioService(AddressableLoader addressableLoader, AudioService.AudioService audioService)
        {
            _addressableLoader = addressableLoader;
            _audioService = audioService;
        }

        /// <summary>
        /// Starts the audio service with the Gameplay snapshot.
        /// </summary>
        public async Task Initialize()
        {
            await _audioService.Initialize(Snapshots.Gameplay);
        }

        public async Task<SoundPlayInstance> PlayAudio(string audioClipAddressableKey,
            List<string> addressableLabels = null,
            MixerGroupNames group = MixerGroupNames.SFX,
            MultiPlayHandlingType multiPlayHandlingType = MultiPlayHandlingType.ContinueUnique,
            LoopType loopType = LoopType.PlayOneShot, float delaySeconds = 0f, float volume = 1f,
            float minPitch = 1f, float maxPitch = 1f,
            float fadeInSeconds = 0f, float fadeOutSeconds = 0f, CancellationToken cancellationToken = default)
        {
            try
            {
                // Addressables.MergeMode.Intersection keeps only locations that match the key and
                // every given label.
                var audioClip = await _addressableLoader.LoadAssetAsync<AudioClip>(audioClipAddressableKey,
                    addressableLabels, Addressables.MergeMode.Intersection);

                // Cancellation is checked only after the load finishes. A cancelled call then
                // skips playback and logs the same message as a missing key.
                if (audioClip == null || cancellationToken.IsCancellationRequested)
                {
                    Debug.LogError($"No {nameof(AudioClip)} with addressable key {audioClipAddressableKey}");
                    return null;
                }

                // The caller's playback settings are passed through to the audio service
                // unchanged, and its instance is returned as is.
                return _audioService.PlaySound(audioClip, group, multiPlayHandlingType, loopType,
                    delaySeconds, volume, minPitch, maxPitch, fadeInSeconds, fadeOutSeconds);
            }
            catch (System.Exception e)
            {
                // Any exception from loading or playing ends here: it is logged with its text, and
                // the caller gets null, just as for a missing clip.
                Debug.LogError($"Failed to play audioClip. Did you forget to initialize the ITemplateAudioService?\n {e}");
                return null;
            }
        }

        public async Task<SoundPlayInstance> PlayAudio(AssetReference audioClipReference,
            MixerGroupNames group = MixerGroupNames.SFX,
            MultiPlayHandlingType multiPlayHandlingType = MultiPlayHandlingType.ContinueUnique,
            LoopType loopType = LoopType.PlayOneShot, float delaySeconds = 0f, float volume = 1f,
            float minPitch = 1f, float maxPitch = 1f,
            float fadeInSeconds = 0f, float fadeOutSeconds = 0f, CancellationToken cancellationToken = default)
        {
            try
            {
                // Asset stays null until the reference has been loaded. After a first successful
                // load, later calls on the same reference reuse the clip instead of loading again.
                AudioClip audioClip = audioClipReference.Asset as AudioClip;

                if (audioClip == null)
                {
                    audioClip = await audioClipReference.LoadAssetAsync<AudioClip>();
                }

                // As in the key overload, a cancellation during the load only takes effect here,
                // after the load has completed.
                if (audioClip == null || cancellationToken.IsCancellationRequested)
                {
                    Debug.LogError($"Failed to load AudioClip Reference");
                    return null;
                }

                return _audioService.PlaySound(audioClip, group, multiPlayHandlingType, loopType,
                    delaySeconds, volume, minPitch, maxPitch, fadeInSeconds, fadeOutSeconds);
            }
            catch (System.Exception e)
            {
                Debug.LogError($"Failed to play audioClipReference. Did you forget to initialize the ITemplateAudioService?\n {e}");
                return null;
            }
        }

        public async Task<SoundPlayInstance> PlaySoundConfig(string soundConfigAddressableKey, List<string> addressableLabels = null,
            CancellationToken cancellationToken = default)
        {
            try
            {
                // As in the clip overloads, a failure while loading is caught below and returns null.
                var soundConfig = await _addressableLoader.LoadAssetAsync<SoundConfig>(soundConfigAddressableKey, addressableLabels, Addressables.MergeMode.Intersection);

                if (soundConfig == null || cancellationToken.IsCancellationRequested)
                {
                    Debug.LogError($"No {nameof(SoundConfig)} with addressable key {soundConfigAddressableKey}");
                    return null;
                }

                // The config carries its own playback settings, so only the asset is passed to the
                // audio service.
                return _audioService.PlaySound(soundConfig);
            }
            catch (System.Exception e)
            {
                Debug.LogError($"Failed to play soundConfig. Did you forget to initialize the ITemplateAudioService?\n {e}");
                return null;
            }
        }

        public async Task<SoundPlayInstance> PlaySoundConfig(AssetReference soundConfigReference, CancellationToken cancellationToken = default)
        {
            try
            {
                // Reuses an asset the reference already holds; a load failure here also returns
                // null.
                SoundConfig soundConfig = soundConfigReference.Asset as SoundConfig;

                if (soundConfig == null)
                {
                    soundConfig = await soundConfigReference.LoadAssetAsync<SoundConfig>();
                }

                // The same null-or-cancelled check as the clip overload; both cases log one
                // message and return null.
                if (soundConfig == null || cancellationToken.IsCancellationRequested)
                {
                    Debug.LogError($"Failed to load SoundConfig Reference");
                    return null;
                }

                return _audioService.PlaySound(soundConfig);
            }
            catch (System.Exception e)
            {
                Debug.LogError($"Failed to play soundConfig. Did you forget to initialize the ITemplateAudioService?\n {e}");
                return null;
            }
        }

        /// <summary>
        /// Plays by key and then waits; its parameters mirror PlayAudio.
        /// </summary>
        public async Task PlayAudioUntilDone(string audioClipAddressableKey, List<string> addressableLabels = null,
            MixerGroupNames group = MixerGroupNames.SFX,
            MultiPlayHandlingType multiPlayHandlingType = MultiPlayHandlingType.ContinueUnique,
            LoopType loopType = LoopType.PlayOneShot, float delaySeconds = 0f, float volume = 1f,
            float minPitch = 1f, float maxPitch = 1f,
            float fadeInSeconds = 0f, float fadeOutSeconds = 0f, CancellationToken cancellationToken = default)
        {
            // The play call gets default instead of the caller's token, so the load always runs to
            // completion. The token governs only the wait, where cancelling stops the sound.
            var instance = await PlayAudio(audioClipAddressableKey, addressableLabels, group, multiPlayHandlingType, loopType,
                delaySeconds, volume, minPitch, maxPitch, fadeInSeconds, fadeOutSeconds, default);
            await WaitUntilAudioIsDone(instance, cancellationToken);
        }

        public async Task PlayAudioUntilDone(AssetReference audioClipReference,
            MixerGroupNames group = MixerGroupNames.SFX,
            MultiPlayHandlingType multiPlayHandlingType = MultiPlayHandlingType.ContinueUnique,
            LoopType loopType = LoopType.PlayOneShot, float delaySeconds = 0f, float volume = 1f,
            float minPitch = 1f, float maxPitch = 1f,
            float fadeInSeconds = 0f, float fadeOutSeconds = 0f, CancellationToken cancellationToken = default)
        {
            // As in the key overload, the token is withheld from loading and applies only to the
            // wait.
            var instance = await PlayAudio(audioClipReference, group, multiPlayHandlingType, loopType,
                delaySeconds, volume, minPitch, maxPitch, fadeInSeconds, fadeOutSeconds, default);
            await WaitUntilAudioIsDone(instance, cancellationToken);
        }

        public async Task PlaySoundConfigUntilDone(string soundConfigAddressableKey, List<string> addressableLabels = null, CancellationToken cancellationToken = default)
        {
            // Here the token reaches both steps. A cancellation during the load returns null, and
            // the wait then returns at once without throwing.
            var soundInstance = await  PlaySoundConfig(soundConfigAddressableKey,addressableLabels, cancellationToken);
            await WaitUntilAudioIsDone(soundInstance, cancellationToken);
        }

        public async Task PlaySoundConfigUntilDone(AssetReference soundConfigReference, CancellationToken cancellationToken = default)
        {
            // The token reaches both steps here too, so a cancelled load ends quietly with a null
            // instance.
            var soundInstance = await  PlaySoundConfig(soundConfigReference , cancellationToken);
            await WaitUntilAudioIsDone(soundInstance, cancellationToken);
        }

        public async Task WaitUntilAudioIsDone(SoundPlayInstance soundInstance, CancellationToken cancellationToken = default)
        {
            // A null instance, as returned by any failed play call, completes at once with no
            // error.
            if (soundInstance == null) return;

            // Used only as a signal; its bool result is never read.
            var completionSource = new TaskCompletionSource<bool>();

            // TrySetResult lets complete and stopped both fire, even after a cancellation, without
            // throwing; only the first call settles the task.
            soundInstance.AddSoundCompleteListener(si => { completionSource.TrySetResult(true); });
            soundInstance.AddSoundStoppedListener(si => { completionSource.TrySetResult(true); });

            // Cancelling, also before this call, stops the sound; its stopped listener then ends the
            // wait, and TaskCanceledException is raised only if the stop signals nothing. Disposing
            // the registration keeps a later cancellation from stopping a sound that has already
            // finished.
            using (cancellationToken.Register(() =>
                   {
                       soundInstance?.Stop();
                       completionSource.TrySetCanceled();
                   }))
            {
                // The two listeners stay attached to the instance after this returns; only the
                // token registration is released.
                await completionSource.Task;
            }
        }
    }
}
