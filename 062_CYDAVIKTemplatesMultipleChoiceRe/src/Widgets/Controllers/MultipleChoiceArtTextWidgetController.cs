/*
 * Sets up an art-prompt multiple-choice round. It loads the prompt sprite and an optional timeline
 * prefab for the third wrong-answer feedback, both scoped to the current round's addressable
 * label, before handing off to the base initialisation. When the third wrong-answer feedback runs,
 * the preloaded timeline is played and the call waits for the director's stopped event.
 */
using System.Collections.Generic;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.TemplatesMultipleChoiceReading.Widgets.Data;
using CYDAVIK.TemplatesRuntimeData.API.Data;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using CYDAVIK.TimelineImporter.Constants;
using CYDAVIK.TimelineImporter.Services;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Playables;
using Zenject;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.Controllers
{
    public class MultipleChoiceArtTextWidgetController : MultipleChoiceWidgetController<MultipleChoiceArtTextWidgetData>
    {
        /// <summary>
        /// Addressable key for the third wrong-answer timeline prefab; the lookup in OnInit narrows
        /// it with the round label and the wrong-answer-feedback label for 3.
        /// </summary>
        private const string WrongAnswerFeedbackThreePrefabKey = "TimelineObject";

        [SerializeField]
        private SpriteRenderer _imagePrompt;
        
        /// <summary>
        /// Stays null when the feedback prefab fails to load; WrongAnswerFeedbackThree then returns
        /// without playing anything.
        /// </summary>
        private PlayableDirector _wrongAnswerFeedbackThreeDirector;
        /// <summary>
        /// A new source is created on every feedback run, and the stopped handler completes it.
        /// </summary>
        private UniTaskCompletionSource _wrongAnswerFeedbackThreeStatus;
        
        private AddressableLoader _addressableLoader;
        private TemplateRuntimeData _runtimeData;
        private TimelinePrefabRehydrator _timelinePrefabRehydrator;

        [Inject]
        public void InjectDependencies(AddressableLoader addressableLoader, IRuntimeDataService runtimeDataService, TimelinePrefabRehydrator timelinePrefabRehydrator)
        {
            _addressableLoader = addressableLoader;
            _runtimeData = runtimeDataService.RuntimeData;
            _timelinePrefabRehydrator = timelinePrefabRehydrator;
        }

        protected override async UniTask OnInit()
        {
            // The round label limits the lookup to this round's assets, so the same PromptImageKey
            // can resolve differently per round.
            var promptSprite = await _addressableLoader.LoadAssetAsync<Sprite>(Data.PromptImageKey, new List<string> {_runtimeData.AddressableRoundLabel});
            _imagePrompt.sprite = promptSprite;
            
            var wrongAnswerFeedbackThreeObject = await _timelinePrefabRehydrator.LoadAndInstantiateAddressablePrefab(WrongAnswerFeedbackThreePrefabKey, new List<string>
            {
                _runtimeDataService.RuntimeData.AddressableRoundLabel,
                TimelineAddressableLabels.WrongAnswerFeedback(3)
            });
            // A missing prefab is tolerated, and the round still runs without the timeline
            // feedback.
            if (wrongAnswerFeedbackThreeObject != null)
            {
                wrongAnswerFeedbackThreeObject.transform.SetParent(transform);
                // Kept inactive under this controller until WrongAnswerFeedbackThree activates it
                // for playback.
                wrongAnswerFeedbackThreeObject.SetActive(false);
                _wrongAnswerFeedbackThreeDirector = wrongAnswerFeedbackThreeObject.GetComponent<PlayableDirector>();
            }
            
            // The base initialisation runs only after the prompt and feedback assets are in place.
            await base.OnInit();
        }

        protected override Vector3 ItemScale => Vector3.one;

        protected override UniTask StartRound() => UniTask.CompletedTask;

        /// <summary>
        /// Completes only when the timeline stops. If no director was loaded, it completes at once.
        /// </summary>
        protected override async UniTask WrongAnswerFeedbackThree()
        {
            if (_wrongAnswerFeedbackThreeDirector != null)
            {
                _wrongAnswerFeedbackThreeStatus = new UniTaskCompletionSource();
                // The handler is attached before Play so that a timeline which stops right away
                // still completes the awaited source.
                _wrongAnswerFeedbackThreeDirector.stopped += OnWrongAnswerThreeStopped;
                _wrongAnswerFeedbackThreeDirector.gameObject.SetActive(true);
                _wrongAnswerFeedbackThreeDirector.Play();
                await _wrongAnswerFeedbackThreeStatus.Task;
            }
        }
        /// <summary>
        /// Detaching here keeps repeated feedback runs from stacking handlers on the same director.
        /// </summary>
        private void OnWrongAnswerThreeStopped(PlayableDirector playableDirector)
        {
            playableDirector.stopped -= OnWrongAnswerThreeStopped;
            _wrongAnswerFeedbackThreeStatus.TrySetResult();
        }
    }
}
