/*
 * Plays correct-answer feedback: a host character animation, then an optional voice-over, plus a
 * themed VFX. PlayFeedback deserializes the JSON item into CAFData, awaits the host animation
 * whether or not that worked, and then picks the voice-over path from the CAF1 item's type.
 * ConfigureVFXAnchor builds the effect under an anchor, and PlayVFX activates it through the same
 * ThemedVfxProcessor. The animator and the VFX processor are created in the injection method, so
 * every public call needs injection to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AnimatedCharacters;
using CYDAVIK.AudioService;
using CYDAVIK.ThemeService;
using CYDAVIK.TemplatesFeedback.API.Interfaces;
using CYDAVIK.TemplatesFeedback.Data.CAF;
using CYDAVIK.TemplatesFeedback.Data.CAF.Items;
using CYDAVIK.TemplatesFeedback.Internal;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesFeedback.Services
{
    public class CAFeedbackService : ICAFeedbackService
    {
        private AddressableLoader       _addressableLoader;
        private AnimatedCharactersService _animatedCharactersService;
        private AudioService.AudioService _audioService;
        private const string _nodeHostKey = "node_host";
        private HostFeedbackAnimator _hostFeedbackAnimator;
        private ThemedVfxProcessor _themedVfxProcessor;

        /// <summary>
        /// Keys chosen at random by PlayGlobalVO; while the list is empty, global voice-over is
        /// skipped.
        /// </summary>
        private List<string> globalVOs = new List<string>();

        /// <summary>
        /// Animation names handed to HostFeedbackAnimator for the host node.
        /// </summary>
        private readonly string[] _correctAnimationPool = new[] { "CA1", "CA2", "CA3" };
        private readonly string[] _correctVFXLabels     = new[] { "correctAnswer", "VFX" };

        [Inject]
        private void SetServices(AddressableLoader addressableLoader,
                                AnimatedCharactersService themedCharacterService,
                                ThemeService.ThemeService themeService,
                                GameObjectFactory gameObjectFactory,
                                AudioService.AudioService audioService)
        {
            _addressableLoader = addressableLoader;
            _animatedCharactersService = themedCharacterService;

            // If injection runs again, the previous animator and processor are disposed before
            // being replaced.
            _hostFeedbackAnimator?.Dispose();
            _hostFeedbackAnimator = null;
            _hostFeedbackAnimator = new HostFeedbackAnimator(_nodeHostKey, _correctAnimationPool, _animatedCharactersService);

            _themedVfxProcessor?.Dispose();
            _themedVfxProcessor = null;

            _themedVfxProcessor = new ThemedVfxProcessor(themeService, gameObjectFactory);

            _audioService = audioService;
        }

        public async UniTask PlayFeedback(JToken cafItem)
        {
            CAFData cafData = null;

            try
            {
                cafData = JsonConvert.DeserializeObject<CAFData>(cafItem.ToString()); 
            }
            catch (Exception e)
            {
                // The error is only logged. cafData stays null, so the host animation still plays
                // and the method returns before any voice-over.
                Debug.LogErrorFormat("<color=white>Deserialization of WAF Data string failed in PlayWAF. Exception was</color> {0}", e.Message);
            }

            await _hostFeedbackAnimator.PlayHostAnimation();

            if (cafData?.CAF1 == null)
            {
                return;
            }

            // Types other than DatasetVO and GlobalVO play no voice-over.
            switch (cafData.CAF1.Type)
            {
                case CAFType.DatasetVO:
                    await PlayDatasetVO(cafData.CAF1);
                    break;
                case CAFType.GlobalVO:
                    await PlayGlobalVO();
                    break;
            }
        }

        public async UniTask ConfigureVFXAnchor(Transform anchor)
        {
            await _themedVfxProcessor.CreateVFX(_correctVFXLabels, anchor);
        }

        public void PlayVFX()
        {
            _themedVfxProcessor.Activate();
        }

        private async UniTask PlayDatasetVO(CAFItem cafItem)
        {
            // The cast throws InvalidCastException unless a DatasetVO-typed item was deserialized
            // to DatasetVOCAFItem.
            DatasetVOCAFItem item = (DatasetVOCAFItem) cafItem;
            AudioClip clip = await _addressableLoader.LoadAssetAsync<AudioClip>(item.CAFVO);

            // A clip that fails to load ends the feedback without sound.
            if (clip == null)
            {
                await UniTask.CompletedTask;
                return;
            }

            // The task completes when playback either finishes or is stopped; TrySetResult turns
            // whichever listener fires second into a no-op.
            UniTaskCompletionSource completionSource = new UniTaskCompletionSource(); 

            SoundPlayInstance soundPlayInstance = _audioService.PlaySound(clip, MixerGroupNames.VO);
            soundPlayInstance.AddSoundCompleteListener(_ => completionSource.TrySetResult());
            soundPlayInstance.AddSoundStoppedListener(_ => completionSource.TrySetResult());

            await completionSource.Task;
        }

        private async UniTask PlayGlobalVO()
        {
            if (globalVOs.Count < 1)
            {
                return;
            }

            // Random pick: each key gets a fresh Guid and the first key after sorting wins, so
            // with three keys any of them may play.
            string key = globalVOs.OrderBy(x => Guid.NewGuid()).First();
            AudioClip clip = await _addressableLoader.LoadAssetAsync<AudioClip>(key);
            if (clip == null)
            {
                await UniTask.CompletedTask;
                return;
            }

            UniTaskCompletionSource completionSource = new UniTaskCompletionSource(); 

            SoundPlayInstance soundPlayInstance = _audioService.PlaySound(clip, MixerGroupNames.VO);
            soundPlayInstance.AddSoundCompleteListener(_ => completionSource.TrySetResult());
            soundPlayInstance.AddSoundStoppedListener(_ => completionSource.TrySetResult());

            await completionSource.Task;
        }
    }
}
