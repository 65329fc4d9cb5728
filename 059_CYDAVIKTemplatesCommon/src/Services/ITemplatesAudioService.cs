/*
 * Contract for playing template audio from addressable keys or asset references, either as clips
 * with explicit playback settings or as sound configs that carry their own settings. Each Play
 * method returns a sound instance. The UntilDone variants also wait for that instance to end,
 * through WaitUntilAudioIsDone.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CYDAVIK.AudioService;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace CYDAVIK.TemplatesCommon.Services
{
    public interface ITemplatesAudioService
    {
        /// <summary>
        /// Await this before playing; the implementation prepares its audio service here.
        /// </summary>
        Task Initialize();

        /// <summary>
        /// Loads a clip by key, optionally narrowed by labels. With the defaults it plays once on
        /// the SFX group at volume 1 and pitch 1, with no delay or fades.
        /// </summary>
        Task<SoundPlayInstance> PlayAudio(
            string audioClipAddressableKey,
            List<string> addressableLabels = null,
            MixerGroupNames group = MixerGroupNames.SFX,
            MultiPlayHandlingType multiPlayHandlingType = MultiPlayHandlingType.ContinueUnique,
            LoopType loopType = LoopType.PlayOneShot,
            float delaySeconds = 0.0f,
            float volume = 1f,
            float minPitch = 1f,
            float maxPitch = 1f,
            float fadeInSeconds = 0.0f,
            float fadeOutSeconds = 0.0f,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Same as the key overload, but the clip comes from an asset reference, so no labels
        /// apply.
        /// </summary>
        Task<SoundPlayInstance> PlayAudio(
            AssetReference audioClipReference,
            MixerGroupNames group = MixerGroupNames.SFX,
            MultiPlayHandlingType multiPlayHandlingType = MultiPlayHandlingType.ContinueUnique,
            LoopType loopType = LoopType.PlayOneShot,
            float delaySeconds = 0.0f,
            float volume = 1f,
            float minPitch = 1f,
            float maxPitch = 1f,
            float fadeInSeconds = 0.0f,
            float fadeOutSeconds = 0.0f,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Plays with the settings stored in the config, so no per-call playback parameters are
        /// taken.
        /// </summary>
        Task<SoundPlayInstance> PlaySoundConfig(string soundConfigAddressableKey,
            List<string> addressableLabels = null,
            CancellationToken cancellationToken = default);

        Task<SoundPlayInstance> PlaySoundConfig(AssetReference soundConfigReference,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Same parameters as PlayAudio, but the task ends only once the sound finishes or is
        /// stopped.
        /// </summary>
        Task PlayAudioUntilDone(
            string audioClipAddressableKey,
            List<string> addressableLabels = null,
            MixerGroupNames group = MixerGroupNames.SFX,
            MultiPlayHandlingType multiPlayHandlingType = MultiPlayHandlingType.ContinueUnique,
            LoopType loopType = LoopType.PlayOneShot,
            float delaySeconds = 0.0f,
            float volume = 1f,
            float minPitch = 1f,
            float maxPitch = 1f,
            float fadeInSeconds = 0.0f,
            float fadeOutSeconds = 0.0f,
            CancellationToken cancellationToken = default);

        Task PlayAudioUntilDone(
            AssetReference audioClipReference,
            MixerGroupNames group = MixerGroupNames.SFX,
            MultiPlayHandlingType multiPlayHandlingType = MultiPlayHandlingType.ContinueUnique,
            LoopType loopType = LoopType.PlayOneShot,
            float delaySeconds = 0.0f,
            float volume = 1f,
            float minPitch = 1f,
            float maxPitch = 1f,
            float fadeInSeconds = 0.0f,
            float fadeOutSeconds = 0.0f,
            CancellationToken cancellationToken = default);

        Task PlaySoundConfigUntilDone(string soundConfigAddressableKey,
            List<string> addressableLabels = null,
            CancellationToken cancellationToken = default);

        Task PlaySoundConfigUntilDone(AssetReference soundConfigReference,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Completes when the sound finishes or is stopped, and at once for a null instance.
        /// Cancelling stops the sound, which ends the wait.
        /// </summary>
        Task WaitUntilAudioIsDone(SoundPlayInstance soundInstance,
            CancellationToken cancellationToken = default);
    }
}
