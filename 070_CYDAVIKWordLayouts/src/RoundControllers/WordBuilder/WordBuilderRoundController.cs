/*
 * Runs one word-building round: it reads this round's narrator audio keys from the configuration
 * JSON, points the canvas at the layer's overlay camera, creates the workspace widget and loads
 * the toy characters. OnInit must run first, because it sets the workspace, round data and
 * subscriptions that every later handler uses. Each input change turns the submit button on or
 * off. A submit checks the answer and plays correct or wrong feedback, then raises the next-round
 * or retry event. ActivateWrongAnswerFeedback picks its feedback by retry count, then either moves
 * to the next round or resets the round and re-arms the submit handler.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CYDAVIK.AnimatedCharacters;
using CYDAVIK.AnimatedCharacters.Directors;
using CYDAVIK.AnimatedCharacters.Resolvers;
using CYDAVIK.AnimatedCharacters.Resolvers.Mono;
using CYDAVIK.ApplicationFramework;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.EventsFramework;
using CYDAVIK.TemplatesGameLogic.API.ButtonView;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.RoundTemplates;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.WordLayouts.Widgets.Interfaces;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.WordLayouts.RoundControllers.WordBuilder
{
    /// <summary>
    /// Per-round data filled by Json.NET; the JsonProperty attributes let it set the private
    /// setters.
    /// </summary>
    [Serializable]
    public sealed class WordBuilderRoundData : TemplatesRuntimeData.API.Data.TemplateRoundData
    {
        /// <summary>
        /// Audio key played after the prompt in PlayPromptVO; a null or empty value makes
        /// PlayPromptVO return without playing anything.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public string NarratorNormalRead { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public string NarratorElongatedRead { get; private set; }

        /// <summary>
        /// Walks RoundData.Rounds[round] with null-conditional indexers, so a missing RoundData or
        /// Rounds node logs an error and returns null. For example, round 1 selects the second
        /// element of Rounds; malformed JSON makes JObject.Parse throw.
        /// </summary>
        public static WordBuilderRoundData DeserializeRoundData(string data, int round)
        {
            var obj = Newtonsoft.Json.Linq.JObject.Parse(data);
            var result = obj["RoundData"]?["Rounds"]?[round]?.ToObject<WordBuilderRoundData>();
            if (result != null)
                return result;
            Debug.LogError("Failed to load custom round data");
            return null;
        }
    }

    /// <summary>
    /// Drives the word-builder activity through the base round lifecycle and feeds answer results
    /// back as next-round or retry events.
    /// </summary>
    public class WordBuilderRoundController : RoundController<NoneRoundControllerData>
    {
        #region Editor

        [SerializeField]
        private Canvas _canvasComponent;

        [SerializeField]
        private ThemedCharacterResolver _mainResolverComponent;

        /// <summary>
        /// Directors taken from the loaded resolvers; the vehicle and tile directors stay null when
        /// their resolver is not found.
        /// </summary>
        private ICharacterDirector _toyDirector;
        private ICharacterDirector _toyVehicleDirector;
        private ICharacterDirector _toyTileDirector;
        /// <summary>
        /// Set once LoadToy finishes, so later calls skip reloading.
        /// </summary>
        private bool _toysInitialized;

        #endregion

        #region Addressable Keys

        /// <summary>
        /// Voice-over key played before the round's narrator read.
        /// </summary>
        private const string PromptKey = "WordBuilder_Prompt";
        private const string VehicleAddressableKey = "Vehicle";
        private const string ToyTileAddressableKey = "Tile_InGameplay";
        private const string CorrectAnswerAnimationKey = "CorrectAnswer";
        private const string WrongAnswerAnimationKey = "WrongAnswer";

        #endregion

        #region Private Members

        private IWorkspaceController _workspaceController;
        private IBuilderTemplatesWorkspaceController _builderTemplatesWorkspaceController;
        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;
        private IStateContainer _stateContainer;
        private AnimatedCharactersService _animatedCharactersService;
        private WordBuilderRoundData _roundData;

        #endregion


        public override string GetCameraLayerForInstantiation => CAMERA_LAYER;

        /// <summary>
        /// Hides the base constant; GetCameraLayerForInstantiation and OnInit both use this value.
        /// </summary>
        private new const string CAMERA_LAYER = "Activity2DOrthographic";
        /// <summary>
        /// Holds 3 until OnInit replaces it from the runtime data.
        /// </summary>
        private int _maxRetry = 3;

        /// <summary>
        /// Called by Zenject before OnInit, which relies on all three fields.
        /// </summary>
        [Inject]
        private void InjectDependencies(ITemplateCameraUtilitiesProvider cameraUtilitiesProvider,
            AnimatedCharactersService animatedCharactersService, IStateContainer stateContainer)
        {
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
            _animatedCharactersService = animatedCharactersService;
            _stateContainer = stateContainer;
        }

        #region IRoundController Implementation

        public override async UniTask OnInit()
        {
            // The JSON comes from the configuration, and the index is the current runtime round.
            _roundData = WordBuilderRoundData.DeserializeRoundData(_stateContainer.Configuration.Data,
                _runtimeDataService.RuntimeData.Round);
            // A non-positive limit falls back to 3: MaxRetryCount 0 gives 3, and 5 gives 5.
            _maxRetry = RuntimeData.MaxRetryCount <= 0 ? 3 : RuntimeData.MaxRetryCount;
            _canvasComponent.worldCamera = _cameraUtilitiesProvider.GetStackOverlayCameraForCameraLayer(CAMERA_LAYER);

            var workspaceWidgetController = await WidgetService.CreateWidgetForLayoutType("Workspace", transform);
            // The 'as' cast yields null for a widget of another type; the direct cast below then
            // also gives null, but it throws for a widget that is an IWorkspaceController without
            // the builder interface.
            _workspaceController = workspaceWidgetController as IWorkspaceController;
            _builderTemplatesWorkspaceController = (IBuilderTemplatesWorkspaceController)_workspaceController;

            if (_workspaceController == null)
            {
                Debug.LogError("Failed to Create Workspace");
                return;
            }

            // Paired with the unsubscribes in OnDeinit and with OnSubmit removing itself.
            SubmitButtonView.OnSubmit += OnSubmit;
            SubmitButtonView.Toggle(false);

            _workspaceController.InputChange += OnInputChanged;
            // Toy-loading errors are logged, not rethrown, so initialisation still completes
            // without toys.
            try
            {
                await LoadToy();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private async UniTask LoadToy()
        {
            if (_toysInitialized)
                return;

            // Keeps the character director and then destroys only the resolver component, so the
            // main toy must load before this point.
            await _mainResolverComponent.LoadAsset();
            _toyDirector = _mainResolverComponent.Character;
            Destroy(_mainResolverComponent);
            _mainResolverComponent = null;

            // The vehicle and tile toys are optional; a missing resolver leaves its director null.
            var toyVehicleResolver = _animatedCharactersService.GetCharacterResolver(VehicleAddressableKey);
            if (toyVehicleResolver != null)
            {
                await toyVehicleResolver.LoadAsset();
                _toyVehicleDirector = toyVehicleResolver.Character;
            }

            var toyTileResolver = _animatedCharactersService.GetCharacterResolver(ToyTileAddressableKey);
            if (toyTileResolver != null)
            {
                await toyTileResolver.LoadAsset();
                _toyTileDirector = toyTileResolver.Character;
            }

            _toysInitialized = true;
        }

        protected override async UniTask PlayPromptVO(CancellationToken cancellationToken = default, int preDelay = 0)
        {
            if (string.IsNullOrEmpty(_roundData.NarratorNormalRead))
                return;
            // Raises the game-block event for the length of the prompt and lowers it after both
            // clips finish.
            _gameBlockEvent?.RaiseEvent(true);
            await UniTask.Delay(preDelay, cancellationToken: cancellationToken);

            var voKeys = new List<string>
            {
                PromptKey,
                _roundData.NarratorNormalRead
            };

            foreach (var key in voKeys)
            {
                // Checked between clips, so a cancellation stops before the next clip starts.
                if (cancellationToken.IsCancellationRequested)
                    return;

                var audioInstance = await _templatesAudioService.PlayAudio(key, null, MixerGroupNames.VO,
                    cancellationToken: cancellationToken);
                // Waits for each clip to end, so the prompt and narrator read play one after the
                // other.
                await _templatesAudioService.WaitUntilAudioIsDone(audioInstance, cancellationToken);
            }

            _gameBlockEvent?.RaiseEvent(false);
        }

        public override UniTask OnDeinit()
        {
            SubmitButtonView.OnSubmit -= OnSubmit;
            _workspaceController.InputChange -= OnInputChanged;
            return UniTask.CompletedTask;
        }

        public override async UniTask OnStartRound()
        {
            // Submit starts disabled; OnInputChanged enables it once the input is valid.
            SubmitButtonView.Toggle(false);
            await PlayPromptVO(CancellationToken.None);
        }

        public override UniTask OnEndRound()
        {
            SubmitButtonView.Toggle(false);
            return UniTask.CompletedTask;
        }

        public override UniTask OnRetryRound()
        {
            // Clears the workspace so the retry starts from empty input.
            _workspaceController.OnReset();
            SubmitButtonView.Toggle(false);
            return UniTask.CompletedTask;
        }

        #endregion

        #region Event Handlers

        private void OnInputChanged(object sender, InputChangeEventArgs e)
        {
            // Visibility and interactivity both follow validity, so invalid input hides the
            // button.
            bool isInputValid = _workspaceController.IsInputValid();
            SubmitButtonView.ToggleVisibility(isInputValid);
            SubmitButtonView.Toggle(isInputValid);
        }

        /// <summary>
        /// Unsubscribes itself first, so repeated presses are ignored until a retry re-adds the
        /// handler.
        /// </summary>
        private async void OnSubmit(object sender, ButtonEventArgs eventArgs)
        {
            SubmitButtonView.OnSubmit -= OnSubmit;
            await _templatesAudioService.PlayAudio("SFXAnswerSubmission");

            // Checked only once: if the workspace is not ready, it waits one second and then
            // checks the answer anyway.
            if (!_builderTemplatesWorkspaceController.IsReadyToCheckAnswer())
                await UniTask.Delay(TimeSpan.FromSeconds(1));

            bool isCorrect = _workspaceController.IsCorrect();
            SubmitButtonView.Toggle(false);

            // The round event fires only after the feedback coroutine completes.
            if (isCorrect)
                OnCorrectAnswer().GetAwaiter().OnCompleted(InvokeNextRoundEvent);
            else
                OnWrongAnswer().GetAwaiter().OnCompleted(InvokeRetryCurrentRoundEvent);
        }

        /// <summary>
        /// Finishes at once when there is no main toy; otherwise it polls until the sequence's
        /// completion callback sets the flag.
        /// </summary>
        private async UniTask RunToyAnimation(string key)
        {
            bool toyComplete = _toyDirector == null;

            _toyDirector?.ActivateSequence(key, () => { toyComplete = true; });

            await UniTask.WaitUntil(() => toyComplete);
        }

        private async UniTask OnCorrectAnswer()
        {
            // The game-block event is not lowered here, so input stays blocked while the next
            // round starts.
            _gameBlockEvent.RaiseEvent(true);
            await _workspaceController.OnHighlightCorrectAnswer();

            await _workspaceController.TriggerEvent("CorrectAnswerFeedback");
            await RunToyAnimation(CorrectAnswerAnimationKey);
        }

        private async UniTask OnWrongAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);
            await _workspaceController.OnHighlightWrongAnswer();
            // Holds the wrong highlight for 500 ms before unblocking.
            await UniTask.Delay(500);


            _gameBlockEvent.RaiseEvent(false);
        }

        protected override async UniTask ActivateWrongAnswerFeedback()
        {
            _gameBlockEvent.RaiseEvent(true);
            int retryCount = RuntimeData.RetryCount;

            // Retry 1 and 2 play the wrong-answer animation and then their feedback; retry 3 plays
            // feedback three and then the correct-answer animation. Other counts play nothing.
            switch (retryCount)
            {
                case 1:
                    await RunToyAnimation(WrongAnswerAnimationKey);
                    await _workspaceController.TriggerEvent("WrongAnswerFeedbackOne");
                    break;
                case 2:
                    await RunToyAnimation(WrongAnswerAnimationKey);
                    await _workspaceController.TriggerEvent("WrongAnswerFeedbackTwo");
                    break;
                case 3:
                    await _workspaceController.TriggerEvent("WrongAnswerFeedbackThree");
                    await RunToyAnimation(CorrectAnswerAnimationKey);
                    break;
            }
            _gameBlockEvent.RaiseEvent(false);
            // With a limit of 3, retry 3 goes to the next round, while retry 2 resets the round
            // and re-subscribes submit.
            if (retryCount >= _maxRetry)
            {
                NextRound();
            }
            else
            {
                await RetryRound();
                SubmitButtonView.OnSubmit += OnSubmit;
            }
        }

        #endregion
    }
}
