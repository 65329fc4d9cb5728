/*
 * Plays wrong-answer feedback and tells the caller whether to retry the round or move on. PlayWAF
 * optionally plays the host animation and deserializes the JSON. It flattens the nested containers
 * into one item list, picks the item for the current retry count, and dispatches on the item's
 * type to a timeline overlay, a dataset animation or a voice-over chain. Voice-over falls back
 * from the dataset clip to a puzzle-specific clip and then to a generic clip. Both timeline paths
 * block UI input while they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AnimatedCharacters;
using CYDAVIK.AudioService;
using CYDAVIK.ThemeService;
using CYDAVIK.TemplatesFeedback.API;
using CYDAVIK.TemplatesFeedback.API.Interfaces;
using CYDAVIK.TemplatesFeedback.Data.WAF;
using CYDAVIK.TemplatesFeedback.Data.WAF.Items;
using CYDAVIK.TemplatesFeedback.Internal;
using CYDAVIK.TemplatesFeedback.LearningOverlay;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using CYDAVIK.TemplatesCommon.API.Events;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesFeedback.Services
{
    public class WAFeedbackService : IWAFeedbackService
    {
        private AudioService.AudioService                   _audioService;
        private AddressableLoader                           _addressableLoader;
        private WAFTimelineOverlayService                   _wafTimelineOverlayService;
        private IRuntimeDataService                         _runtimeDataService;
        private UIBlockEvent                                _uiBlockEvent;
        private AnimatedCharactersService                   _animatedCharactersService;
        /// <summary>
        /// Set by PlayWAF before dispatch, and read by PlayWAF_ProblemType and
        /// PlayProblemSpecificVO to build per-retry keys.
        /// </summary>
        private int                                         _retryCount;

        private readonly string[] _incorrectAnimationPool = new[] {"WA1", "WA2", "WA3"};
        private readonly string[] _vfxLabels          = new[] { "incorrectAnswer", "VFX"};

        private const string _nodeHostKey               = "node_host";

        private HostFeedbackAnimator _hostFeedbackAnimator;
        private ThemedVfxProcessor   _themedVfxProcessor;

        [Inject]
        private void SetServices(AudioService.AudioService audioService,
                                AddressableLoader addressableLoader,
                                WAFTimelineOverlayService wafTimelineOverlayService,
                                IRuntimeDataService runtimeDataService,
                                UIBlockEvent uiBlockEvent,
                                AnimatedCharactersService animatedCharactersService,
                                ThemeService.ThemeService themeService,
                                GameObjectFactory gameObjectFactory)
        {
            _audioService = audioService;
            _addressableLoader = addressableLoader;
            _wafTimelineOverlayService = wafTimelineOverlayService;
            _runtimeDataService = runtimeDataService;
            _uiBlockEvent = uiBlockEvent;
            _animatedCharactersService = animatedCharactersService;

            _hostFeedbackAnimator?.Dispose();
            _hostFeedbackAnimator = null;
            // Disposes any earlier animator and processor if injection repeats, then builds them
            // for the host node with the wrong-answer animation pool.
            _hostFeedbackAnimator = new HostFeedbackAnimator(_nodeHostKey, _incorrectAnimationPool, _animatedCharactersService);

            _themedVfxProcessor?.Dispose();
            _themedVfxProcessor = null;

            _themedVfxProcessor = new ThemedVfxProcessor(themeService, gameObjectFactory);
        }

        public async UniTask<WAFActionType> PlayWAF(JToken wafData, int retryCount, bool skipHostAnimation = false)
        {
            // A caller that has already run PlayHostAnimation passes true so the host animation
            // does not play twice.
            if (!skipHostAnimation)
            {
                await PlayHostAnimation();
            }

            WrongAnswerFeedbackData data = null;

            try
            {
                data = JsonConvert.DeserializeObject<WrongAnswerFeedbackData>(wafData.ToString()); 
            }
            catch (Exception e)
            {
                // Failure is only logged. data stays null, and the branch below returns NextRound
                // without playing anything.
                Debug.LogErrorFormat("<color=white>Deserialization of WAF Data string failed in PlayWAF. Exception was</color> {0}", e.Message);
            }
            
            _retryCount = retryCount;

            WAFItem item = null;
            // Both branches play the chosen item; only the return value differs. With no data or
            // no items, item is null, nothing plays and the round advances. When the retry count
            // reaches the last item, that item plays and NextRound is returned.
            if (data == null || !GetItem(data, _retryCount, out item))
            {
                await PlayWAFByType(item);
                return WAFActionType.NextRound;
            }

            await PlayWAFByType(item);
            return WAFActionType.RetryRound;
        }

        /// <summary>
        /// Lets callers play the host animation ahead of PlayWAF and then pass skipHostAnimation as
        /// true.
        /// </summary>
        public async UniTask PlayHostAnimation()
        {
            await _hostFeedbackAnimator.PlayHostAnimation();
        }

        public async UniTask ConfigureVFXAnchor(Transform anchor)
        {
            await _themedVfxProcessor.CreateVFX(_vfxLabels, anchor);
        }

        public void PlayVFX()
        {
            _themedVfxProcessor.Activate();
        }

        private bool GetItem(WrongAnswerFeedbackData data, int count, out WAFItem item)
        {
            // Null containers, null data entries and null items are dropped, so indices count only
            // real items, in order across all containers.
            List<WAFItem> nonNullContainers = FilterData(data);

            item = null;

            if (nonNullContainers == null || nonNullContainers.Count <= 0)
            {
                return false;
            }

            // Retry counts are 1-based. With three items, count 1 picks items[0] and returns true
            // (retry), while count 3 picks items[2] and returns false (next round). count must lie
            // in 1..Count, or the indexer throws ArgumentOutOfRangeException.
            item = nonNullContainers[count - 1];

            return count < nonNullContainers.Count;
        }

        private async UniTask PlayWAFByType(WAFItem wafItem)
        {
            if (wafItem == null)
            {
                return;
            }

            Debug.LogFormat("PlayWAFByType {0}", wafItem.WAFType);

            // None and any unlisted type play nothing.
            switch (wafItem.WAFType)
            {
                case WAFType.DatasetAnimation:
                    await PlayWAF_DatasetAnimation(wafItem);
                    break;
                case WAFType.DatasetVO:
                    await PlayWAF_DatasetVO(wafItem);
                    break;
                case WAFType.ProblemType:
                    await PlayWAF_ProblemType(wafItem);
                    break;
                case WAFType.GlobalVO:
                    await PlayWAF_GlobalVO();
                    break;
                case WAFType.None:
                default:
                    break;
            }
        }

        private async UniTask PlayWAF_ProblemType(WAFItem wafItem)
        {
            // Input stays blocked for the whole timeline, and exceptions are caught so the unblock
            // below always runs.
            _uiBlockEvent.RaiseEvent(true);
            try
            {
                // Falls back to LO_ID when PI_ID is null or empty.
                string puzzleId = _runtimeDataService.RuntimeData.RoundData.PI_ID;
                if (string.IsNullOrEmpty(puzzleId))
                {
                    puzzleId = _runtimeDataService.RuntimeData.RoundData.LO_ID;
                }

                // For example, retry 2 with id P7 gives MMA_WAF2_P7.
                string addressableKey = $"MMA_WAF{_retryCount}_{puzzleId}";

                await _wafTimelineOverlayService.DisplayTimeline(addressableKey);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Error from PlayWAF_ProblemType {0}", e);
            }
            _uiBlockEvent.RaiseEvent(false);
        }

        private async UniTask PlayWAF_DatasetVO(WAFItem wafItem)
        {
            DatasetVOWAFItem item = (DatasetVOWAFItem) wafItem;

            // The chain runs from the dataset clip to the puzzle-specific clip to GenericWA_VO,
            // and each step runs only when the previous clip failed to load.
            if (! await PlaySound(item.WAFVO))
            {
                await PlayProblemSpecificVO();
            }
        }

        private async UniTask PlayProblemSpecificVO()
        {
            string puzzleId = _runtimeDataService.RuntimeData.RoundData.PI_ID;
            if (string.IsNullOrEmpty(puzzleId))
            {
                puzzleId = _runtimeDataService.RuntimeData.RoundData.LO_ID;
            }

            // For example, retry 1 with id P7 gives WAF1_VO_P7.
            string addressableKey = $"WAF{_retryCount}_VO_{puzzleId}";

            if (!await PlaySound(addressableKey))
            {
                await PlayWAF_GlobalVO();
            }
        }

        private async UniTask PlayWAF_GlobalVO()
        {
            Debug.LogFormat("PlayWAF_GlobalVO");
            await PlaySound("GenericWA_VO");
        }

        private async UniTask PlayWAF_DatasetAnimation(WAFItem wafItem)
        {
            _uiBlockEvent.RaiseEvent(true);
            // DatasetAnimation items carry their own timeline key; the blocking and error handling
            // match PlayWAF_ProblemType.
            var item = (DatasetAnimationWAFItem) wafItem;

            try 
            {
                string addressableKey = item.AddressableKey;
                await _wafTimelineOverlayService.DisplayTimeline(addressableKey);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Error from PlayWAF_DatasetAnimation {0}", e);
            }
            _uiBlockEvent.RaiseEvent(false);
        }

        /// <summary>
        /// Returns false only when the clip fails to load. Otherwise it returns true once playback
        /// completes or is stopped, whichever comes first.
        /// </summary>
        private async UniTask<bool> PlaySound(string key)
        {
            AudioClip clip = await _addressableLoader.LoadAssetAsync<AudioClip>(key);
            if (clip == null)
            {
                return false;
            }

            UniTaskCompletionSource completionSource = new UniTaskCompletionSource(); 

            SoundPlayInstance soundPlayInstance = _audioService.PlaySound(clip, MixerGroupNames.VO);
            soundPlayInstance.AddSoundCompleteListener(_ => completionSource.TrySetResult());
            soundPlayInstance.AddSoundStoppedListener(_ => completionSource.TrySetResult());

            await completionSource.Task;

            return true;
        }

        private List<WAFItem> FilterData(WrongAnswerFeedbackData data)
        {
            List<WAFItem> items = new List<WAFItem>();

            // Container, the Data list of each non-null container and the Items of each non-null
            // entry must all be non-null, or these loops throw NullReferenceException.
            for (int i = 0, length = data.Container.Count; i < length; i++)
            {
                if (data.Container[i] != null)
                {
                    for (int j = 0, jLength = data.Container[i].Data.Count; j < jLength; j++)
                    {
                        if (data.Container[i].Data[j] != null)
                        {
                            items.AddRange(data.Container[i].Data[j].Items.Where(t => t != null));
                        }
                    }
                }
            }

            return items;
        }
    }
}
