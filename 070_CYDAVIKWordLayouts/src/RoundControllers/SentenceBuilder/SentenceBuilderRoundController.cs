/*
 * Runs one sentence-building round. On init it reads this round's entry from the configuration,
 * creates a workspace widget, wires the submit and input events, and loads the 3D toys and a
 * tablet whose material shows the round's prompt image. Starting a round raises the tablet and
 * plays the prompt audio, and clicking the tablet replays it. Input changes enable submit only
 * while the workspace reports valid input. A submit checks correctness and plays correct or wrong
 * feedback before raising the next-round or retry event, and wrong-answer feedback moves on once
 * the retry count reaches the limit. The other callbacks use the workspace and round data that
 * OnInit sets.
 */
using System;
using System.Threading;
using CYDAVIK.AnimatedCharacters;
using CYDAVIK.AnimatedCharacters.Directors;
using CYDAVIK.AnimatedCharacters.Resolvers;
using CYDAVIK.AnimatedCharacters.Resolvers.Mono;
using CYDAVIK.ApplicationFramework;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplatesGameLogic.API.ButtonView;
using CYDAVIK.TemplatesGameLogic.API.Data;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.RoundTemplates;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.ThemeService;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.WordLayouts.RoundControllers.SentenceBuilder
{
    public sealed class SentenceBuilderRoundController : RoundController<NoneRoundControllerData>
    {
        private const string PromptKey = "SentenceBuilder_Prompt";

        private const string VehicleAddressableKey = "Vehicle";

        private const string ToyTileAddressableKey = "Tile_InGameplay";

        private const string ToyTabletMaterialAddressableKey = "Bridge_Screen";

        private const string ToyTabletAddressableKey = "Tablet_Top";

        private const string ToyTabletUpAnimationKey = "Up";

        private const string ToyTabletDownAnimationKey = "Down";

        private const string CorrectAnswerAnimationKey = "CorrectAnswer";

        private const string WrongAnswerAnimationKey = "WrongAnswer";

        /// <summary>
        /// Cached shader property ID for the prompt texture slot, so setting the tablet texture
        /// needs no string lookup per call.
        /// </summary>
        private static readonly int BaseMap = Shader.PropertyToID("_BaseMap");

        [SerializeField] private Canvas _canvasComponent;

        [SerializeField] private ThemedCharacterResolver _mainResolverComponent;

        /// <summary>
        /// Taken from the main resolver before that component is destroyed; the tablet button is
        /// looked up among its children.
        /// </summary>
        private Transform _toyRoot;

        private ICharacterDirector _toyDirector;

        private ICharacterDirector _toyVehicleDirector;

        private ICharacterDirector _toyTileDirector;

        private ICharacterDirector _toyTabletDirector;

        private Material _tabletMaterial;

        /// <summary>
        /// Set only at the end of a full LoadToy pass; after that, LoadToy only swaps the tablet
        /// texture and re-adds the click listener.
        /// </summary>
        private bool _toysInitialized;

        private Button _tabletButtonComponent;

        private IWorkspaceController _workspaceController;

        private IStateContainer _stateContainer;

        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;

        private AnimatedCharactersService _animatedCharactersService;

        private ThemeService.ThemeService _themeService;

        private AddressableLoadingFramework.Loaders.AddressableLoader _addressableLoader;

        private SentenceBuilderRoundData _roundData;

        /// <summary>
        /// Replaced in OnInit by the runtime limit when that limit is positive;
        /// ActivateWrongAnswerFeedback compares the retry count against it.
        /// </summary>
        private int _maxRetry = 3;

        public override string GetCameraLayerForInstantiation => "Activity2DOrthographic";

        [Zenject.Inject]
        private void InjectDependencies(ITemplateCameraUtilitiesProvider cameraUtilitiesProvider,
            IStateContainer stateContainer, AnimatedCharactersService animatedCharactersService,
            ThemeService.ThemeService themeService, AddressableLoadingFramework.Loaders.AddressableLoader addressableLoader)
        {
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
            _stateContainer = stateContainer;
            _animatedCharactersService = animatedCharactersService;
            _themeService = themeService;
            _addressableLoader = addressableLoader;
        }

        public override async UniTask OnInit()
        {
            // Selects this round's entry from the configuration JSON by the runtime round index.
            _roundData = SentenceBuilderRoundData.DeserializeRoundData(_stateContainer.Configuration.Data,
                _runtimeDataService.RuntimeData.Round);

            // A non-positive configured limit falls back to 3: 0 or -1 gives 3, while 5 stays 5.
            _maxRetry = RuntimeData.MaxRetryCount <= 0 ? 3 : RuntimeData.MaxRetryCount;
            // The canvas draws through the overlay camera stacked for this controller's 2D layer.
            _canvasComponent.worldCamera =
                _cameraUtilitiesProvider.GetStackOverlayCameraForCameraLayer(GetCameraLayerForInstantiation);
            _workspaceController = await WidgetService.CreateWidgetForLayoutType("Workspace", transform) as
                IWorkspaceController;
            // Without a workspace, event wiring and toy loading are skipped entirely.
            if (_workspaceController == null)
            {
                Debug.LogError("Failed to Create Workspace");
                return;
            }

            // Submit starts disabled; OnInputChanged turns it on once the workspace input is
            // valid.
            SubmitButtonView.OnSubmit += OnSubmit;
            SubmitButtonView.Toggle(false);
            _workspaceController.InputChange += OnInputChanged;

            // A failed toy load is only logged, so init still completes without the toys.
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
            // On a later init after a full load, only the prompt texture for the current round is
            // reloaded and the click listener removed in OnDeinit is re-added.
            if (_toysInitialized)
            {
                if (_tabletMaterial == null)
                {
                    Debug.Log("Tablet Material is null or missing");
                    return;
                }

                var texture2D =
                    await _addressableLoader.LoadAssetAsync<Texture2D>(_roundData.PromptImageAddressableKey);
                _tabletMaterial.SetTexture(BaseMap, texture2D);
                _tabletButtonComponent.onClick.AddListener(OnPromptClicked);
                _tabletButtonComponent.interactable = true;
                return;
            }

            // The scene resolver is consumed once: its director and transform are kept, then the
            // component is destroyed and nulled, so this branch does not run again.
            if (_mainResolverComponent != null)
            {
                await _mainResolverComponent.LoadAsset();
                _toyDirector = _mainResolverComponent.Character;
                _toyRoot = _mainResolverComponent.transform;
                Destroy(_mainResolverComponent);
                _mainResolverComponent = null;
            }

            // Vehicle 
            var toyVehicleResolver = _animatedCharactersService.GetCharacterResolver(VehicleAddressableKey);
            if (toyVehicleResolver != null)
            {
                await toyVehicleResolver.LoadAsset();
                _toyVehicleDirector = toyVehicleResolver.Character;
            }

            // Tile
            var toyTileResolver = _animatedCharactersService.GetCharacterResolver(ToyTileAddressableKey);
            if (toyTileResolver != null)
            {
                await toyTileResolver.LoadAsset();
                _toyTileDirector = toyTileResolver.Character;
            }

            // Returning here leaves the tablet, material and button unset and _toysInitialized
            // false, so the next LoadToy call runs the full path again.
            if (string.IsNullOrWhiteSpace(_roundData.PromptImageAddressableKey))
            {
                Debug.LogError("addressable key is null or empty");
                return;
            }

            var tabletResolver = _animatedCharactersService.GetCharacterResolver(ToyTabletAddressableKey);
            if (tabletResolver != null)
            {
                await tabletResolver.LoadAsset();
                _toyTabletDirector = tabletResolver.Character;
            }

            //Tablet Material
            _tabletMaterial = await _themeService.LoadAssetAsync<Material>(ToyTabletMaterialAddressableKey);
            var tex2D = await _addressableLoader.LoadAssetAsync<Texture2D>(_roundData.PromptImageAddressableKey);
            _tabletMaterial.SetTexture(BaseMap, tex2D);

            // Passing true includes inactive children in the search.
            _tabletButtonComponent = _toyRoot.GetComponentInChildren<Button>(true);
            if (_tabletButtonComponent == null)
            {
                Debug.LogError("Not able to get component");
                return;
            }

            // Adds a 3D physics raycaster to the camera of the perspective layer before the tablet
            // button is made clickable.
            _cameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer("Activity3DPerspective",
                PhysicsRaycasterType.Raycaster3D);
            _tabletButtonComponent.onClick.AddListener(OnPromptClicked);
            _tabletButtonComponent.interactable = true;

            _toysInitialized = true;
        }

        /// <summary>
        /// Declared async void because it is a UnityEvent listener and cannot return a task.
        /// </summary>
        private async void OnPromptClicked()
        {
            await PlayPromptVO();
        }

        /// <summary>
        /// Blocks game input, waits preDelay milliseconds, plays the prompt instruction clip and
        /// then the narrator's normal read, waiting for each to finish, and then unblocks. It plays
        /// nothing when the round has no prompt image key.
        /// </summary>
        protected override async UniTask PlayPromptVO(CancellationToken cancellationToken = default,
            int preDelay = 0)
        {
            if (string.IsNullOrEmpty(_roundData.PromptImageAddressableKey))
            {
                return;
            }

            _gameBlockEvent?.RaiseEvent(true);
            await UniTask.Delay(preDelay, cancellationToken: cancellationToken);

            var promptSoundLength = await _templatesAudioService.PlayAudio(PromptKey,
                group: AudioService.MixerGroupNames.VO, cancellationToken: cancellationToken).ConfigureAwait(true);
            await _templatesAudioService.WaitUntilAudioIsDone(promptSoundLength, cancellationToken);
            var promptFirstReadSstLength = await _templatesAudioService.PlayAudio(
                _roundData.NarratorNormalReadAddressableKey,
                group: AudioService.MixerGroupNames.VO,
                cancellationToken: cancellationToken).ConfigureAwait(true);
            await _templatesAudioService.WaitUntilAudioIsDone(promptFirstReadSstLength, cancellationToken);

            _gameBlockEvent?.RaiseEvent(false);
        }

        /// <summary>
        /// Unhooks the handlers added in OnInit; removing the tablet listener keeps the re-add in
        /// LoadToy from stacking a second one.
        /// </summary>
        public override UniTask OnDeinit()
        {
            SubmitButtonView.OnSubmit -= OnSubmit;
            _workspaceController.InputChange -= OnInputChanged;

            if (_tabletButtonComponent == null)
            {
                return UniTask.CompletedTask;
            }

            _tabletButtonComponent.interactable = false;
            _tabletButtonComponent.onClick.RemoveListener(OnPromptClicked);
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// The tablet's up animation finishes before the prompt audio starts.
        /// </summary>
        public override async UniTask OnStartRound()
        {
            SubmitButtonView.Toggle(false);
            if (_toyTabletDirector != null)
            {
                await _toyTabletDirector.ActivateSequence(ToyTabletUpAnimationKey);
            }

            await PlayPromptVO();
        }

        public override UniTask OnEndRound()
        {
            SubmitButtonView.Toggle(false);
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// A retry clears the workspace input and disables submit until new input is valid.
        /// </summary>
        public override UniTask OnRetryRound()
        {
            _workspaceController.OnReset();
            SubmitButtonView.Toggle(false);
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Both visibility and interactivity of the submit button follow the workspace's validity
        /// check.
        /// </summary>
        private void OnInputChanged(object sender, InputChangeEventArgs e)
        {
            var isValid = _workspaceController.IsInputValid();
            SubmitButtonView.ToggleVisibility(isValid);
            SubmitButtonView.Toggle(isValid);
        }

        /// <summary>
        /// Unsubscribing first stops further taps during the sound, the 2-second pause and the
        /// feedback from submitting again; ActivateWrongAnswerFeedback subscribes again after a
        /// retry.
        /// </summary>
        private async void OnSubmit(object sender, ButtonEventArgs eventArgs)
        {
            SubmitButtonView.OnSubmit -= OnSubmit;
            await _templatesAudioService.PlayAudio("SFXAnswerSubmission",
                group: AudioService.MixerGroupNames.SFX).ConfigureAwait(true);
            await UniTask.Delay(TimeSpan.FromSeconds(2));
            var result = _workspaceController.IsCorrect();
            SubmitButtonView.Toggle(false);
            if (result)
            {
                // The next-round or retry event is raised through the awaiter's completion
                // callback, after the feedback task finishes.
                OnCorrectAnswer().GetAwaiter().OnCompleted(InvokeNextRoundEvent);
            }
            else
            {
                OnWrongAnswer().GetAwaiter().OnCompleted(InvokeRetryCurrentRoundEvent);
            }
        }

        /// <summary>
        /// The completion flag starts true when there is no toy director, so the wait returns at
        /// once; otherwise it waits for the sequence's completion callback.
        /// </summary>
        private async UniTask RunToyAnimation(string key)
        {
            var toyComplete = _toyDirector == null;
            _toyDirector?.ActivateSequence(key, () => { toyComplete = true; });
            await UniTask.WaitUntil(() => toyComplete);
        }

        /// <summary>
        /// Blocks input, then in order highlights the answer, raises the workspace's correct-answer
        /// feedback, lowers the tablet and plays the toy's celebration. Input is not unblocked
        /// here.
        /// </summary>
        private async UniTask OnCorrectAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);

            await _workspaceController.OnHighlightCorrectAnswer();
            await _workspaceController.TriggerEvent("CorrectAnswerFeedback");
            //down
            if (_toyTabletDirector != null)
            {
                await _toyTabletDirector.ActivateSequence(ToyTabletDownAnimationKey);
            }

            //Run Toy Animation
            await RunToyAnimation(CorrectAnswerAnimationKey);
        }

        /// <summary>
        /// Blocks input while the wrong answer is highlighted, holds 500 ms, then unblocks.
        /// </summary>
        private async UniTask OnWrongAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);

            await _workspaceController.OnHighlightWrongAnswer();
            await UniTask.Delay(500);

            _gameBlockEvent.RaiseEvent(false);
        }

        /// <summary>
        /// Picks feedback by retry count: counts 1 and 2 play the toy's wrong-answer animation and
        /// then the matching workspace feedback, count 3 plays workspace feedback first and then
        /// the correct-answer animation, and other counts play nothing. With a limit of 3, counts 1
        /// and 2 lead to a retry and count 3 advances.
        /// </summary>
        protected override async UniTask ActivateWrongAnswerFeedback()
        {
            _gameBlockEvent.RaiseEvent(true);

            int lastRetryCount = RuntimeData.RetryCount;

            switch (lastRetryCount)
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

            if (lastRetryCount >= _maxRetry)
            {
                NextRound.Invoke();
            }
            else
            {
                // The submit handler is subscribed again only after the round has been reset for
                // the retry.
                await RetryRound();
                SubmitButtonView.OnSubmit += OnSubmit;
            }
        }

        /// <summary>
        /// Builds validation data listing the two narrator audio clips and the prompt texture named
        /// by a round entry.
        /// </summary>
        public override ActivityValidationData GetRoundValidationData(JToken data)
        {
            var validationData = new ActivityValidationData();
            var roundData = data.ToObject<SentenceBuilderRoundData>();
            validationData.AddAudioClip(roundData.NarratorNormalReadAddressableKey);
            validationData.AddAudioClip(roundData.NarratorSegmentedReadAddressableKey);
            validationData.AddTexture(roundData.PromptImageAddressableKey);

            return validationData;
        }
    }
}
