/*
 * Runs one word-building round: it wires a raycast drag-and-drop schema, loads the correct phoneme
 * tiles plus distractors into the sequencer, and reports each drop to the base class as an input
 * change. IsInputValid refreshes the response sequence before checking it. IsCorrect compares the
 * joined tile texts with the whole word, and TriggerEvent then plays one of four feedback
 * sequences chosen by event name. A shared GameBlockEvent turns drag-and-drop off while the
 * play-button voice-over runs. The voice-over's CancellationTokenSource marks a playback in
 * progress, and both OnPlayToggle's finally block and IsCorrect clear it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CYDAVIK.ApplicationFramework;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using CYDAVIK.WordLayouts.DragAndDropSchemas.Raycast;
using CYDAVIK.WordLayouts.RoundControllers.WordBuilder;
using CYDAVIK.WordLayouts.TileComponents;
using CYDAVIK.WordLayouts.TileComponents.Anchors;
using CYDAVIK.WordLayouts.Widgets.Interfaces;
using CYDAVIK.WordLayouts.Widgets.WordBuilder.TileComponents;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.WordBuilder
{
    public sealed class WordBuilderWorkspaceController : WorkspaceController<WordBuilderWorkspaceData>, IBuilderTemplatesWorkspaceController
    {
        /// <summary>
        /// Audio keys passed to the templates audio service: the play-button prompt, the
        /// correct-answer global line, and the lines used by the three wrong-answer sequences.
        /// </summary>
        private const string PLAY_BUTTON_VO_KEY = "WordBuilder_PlayButton";
        private const string CAF_GLOBAL_KEY = "WordBuilder_CAF_Global";
        private const string WAF1_GLOBAL_KEY = "WordBuilder_WAF1_Global";
        private const string WAF2_GLOBAL_KEY = "WordBuilder_WAF2_Global";
        private const string WAF2_DATASET_KEY = "WordBuilder_WAF2_Dataset";
        private const string WAF3_GLOBAL_KEY = "WordBuilder_WAF3_Global";
        private const string WAF3_PROBLEM_KEY = "WordBuilder_WAF3_Problem";

        [SerializeField] private WordTileSequencer _wordTileSequencer;
        [FormerlySerializedAs("_playSentenceToggle")] [SerializeField] private Toggle _playToggle;
        /// <summary>
        /// Used as the TweenTime of the raycast schema configuration built in OnInit.
        /// </summary>
        [SerializeField] private float _dragItemReturnTime;

        /// <summary>
        /// Non-null only while a play-button voice-over runs; OnPlayToggle uses it to refuse a
        /// second playback, and IsCorrect cancels through it.
        /// </summary>
        private CancellationTokenSource _playVoCancellationTokenSource;
        private GameBlockEvent _gameBlockEvent;
        private IDragAndDropService _dragAndDropService;
        private ITemplatesAudioService _templatesAudioService;
        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;
        private IStateContainer _stateContainer;
        private IRuntimeDataService _runtimeDataService;
        /// <summary>
        /// Built in OnInit from the configuration and the runtime round; only NarratorElongatedRead
        /// is read, in WrongAnswerFeedbackTwo.
        /// </summary>
        private WordBuilderRoundData _roundData;

        /// <summary>
        /// Zenject method injection; the handlers below dereference these fields without null
        /// checks, except _gameBlockEvent.
        /// </summary>
        [Inject]
        private void SetDependencies(
            GameBlockEvent gameBlockEvent,
            IDragAndDropService dragAndDropService,
            ITemplatesAudioService templatesAudioService,
            ITemplateCameraUtilitiesProvider templateCameraUtilitiesProvider,
            IStateContainer stateContainer,
            IRuntimeDataService runtimeDataService)
        {
            _gameBlockEvent = gameBlockEvent;
            _dragAndDropService = dragAndDropService;
            _templatesAudioService = templatesAudioService;
            _cameraUtilitiesProvider = templateCameraUtilitiesProvider;
            _stateContainer = stateContainer;
            _runtimeDataService = runtimeDataService;
        }

        protected override async UniTask OnInit()
        {
            // _gameBlockEvent is null-checked at every use, so the controller also works without a
            // block event bound.
            _gameBlockEvent?.Register(OnGameBlockEvent);
            _roundData = WordBuilderRoundData.DeserializeRoundData(_stateContainer.Configuration.Data, _runtimeDataService.RuntimeData.Round);

            // Root transform of the drag camera layer, handed to the schema registration below.
            var dragItemCornerParent = _cameraUtilitiesProvider.GetRootParentTransformForCameraLayer("Drag2DOrthographic");
            // Adds a 2D physics raycaster to the activity camera so pointer events can hit 2D
            // colliders on that layer.
            _cameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer("Activity2DOrthographic", PhysicsRaycasterType.Raycaster2D);

            var raycastSchemaConfig = new RaycastConfiguration
            {
                TweenTime = _dragItemReturnTime,
                DragItemsFromInitialPointerPosition = false,
                CanReplaceDropItems = false
            };
            _dragAndDropService.RegisterDragAndDropSchema<RaycastSchema>(dragItemCornerParent, raycastSchemaConfig);
            // Every drag-and-drop input change reaches OnTilesOrderChanged, which forwards it as a
            // workspace input change.
            _dragAndDropService.RegisterInputChangedCallback(OnTilesOrderChanged);

            _wordTileSequencer.TileSequencerRefreshed += OnWordTileSequencerRefreshed;

            // Copies SinglePhonemes before appending distractors, so AddRange leaves the Data
            // lists unchanged; correct tiles come first.
            var tileData = new List<TileTextData>(Data.SinglePhonemes);
            tileData.AddRange(Data.DistractorsPhonemes);
            // The toggle listener is added only after the sequencer has initialized, so playback
            // cannot start on an uninitialized sequencer.
            await _wordTileSequencer.Initialize(_dragAndDropService, tileData);
            
            _playToggle.onValueChanged.AddListener(OnPlayToggle);
        }

        private void OnWordTileSequencerRefreshed(List<ITileAnchor> responseList)
        {
            // Shows the play toggle only when at least one tile is placed; resetting isOn raises
            // onValueChanged(false), which OnPlayToggle ignores.
            _playToggle.gameObject.SetActive(_wordTileSequencer.ResponseSequence.Count > 0);
            _playToggle.isOn = false;
        }

        /// <summary>
        /// Three guards return early: the toggle is turning off, nothing is placed, or a playback
        /// is already running.
        /// </summary>
        private async  void OnPlayToggle(bool isToggled)
        {
            if (isToggled == false)
            {
                return;
            }
            
            if (_wordTileSequencer.ResponseSequence.Count <= 0)
            {
                return;
            }
            
            if (_playVoCancellationTokenSource != null)
            {
                return;
            }
            
            // Blocks the game, which OnGameBlockEvent turns into disabling drag-and-drop for the
            // duration.
            _gameBlockEvent?.RaiseEvent(true);

            _playVoCancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = _playVoCancellationTokenSource.Token;
            _playToggle.interactable = false;

            try
            {
                SoundPlayInstance instance = await _templatesAudioService.PlayAudio(PLAY_BUTTON_VO_KEY, cancellationToken: token).ConfigureAwait(true);
                await _templatesAudioService.WaitUntilAudioIsDone(instance, token);

                // After the prompt, the sequencer highlights the placed tiles with voice-over
                // under the same token, so a cancel stops both steps.
                await _wordTileSequencer.VoiceOverHighlight(token);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                _playToggle.isOn = false;
                // After a cancel the toggle stays non-interactable; TriggerEvent re-enables it
                // only after the first or second wrong-answer feedback.
                _playToggle.interactable = !token.IsCancellationRequested;

                // IsCorrect may already have disposed and nulled the source, hence the
                // null-conditional.
                _playVoCancellationTokenSource?.Dispose();
                _playVoCancellationTokenSource = null;

                // On a cancel the answer check has taken over the block, and the round lifts it.
                if (!token.IsCancellationRequested)
                {
                    _gameBlockEvent?.RaiseEvent(false);
                }
            }
        }

        public override bool IsInputValid()
        {
            // Refreshes first so the count reflects the latest drop; input is invalid while the
            // sequencer is still updating its layout.
            _wordTileSequencer.RefreshResponseSequence();
            return _wordTileSequencer.ResponseSequence.Count > 0 && _wordTileSequencer.IsUpdatingLayout == false;
        }

        public bool IsReadyToCheckAnswer()
        {
            return _wordTileSequencer.IsReadyToCheckAnswer;
        }

        /// <summary>
        /// Has a side effect: any running play voice-over is cancelled before the answer is judged.
        /// </summary>
        public override bool IsCorrect()
        {
            _playVoCancellationTokenSource?.Cancel();
            _playVoCancellationTokenSource?.Dispose();
            _playVoCancellationTokenSource = null;

            // Joins tile texts in order, e.g. tiles "c", "a", "t" give "cat", which matches a
            // whole word "CAT" because the comparison ignores case.
            string response = _wordTileSequencer.ResponseSequence.Aggregate(string.Empty, (current, t) => current + t.TileTextData.Text);
            return string.Equals(response, Data.WholeWord.Text, StringComparison.OrdinalIgnoreCase);
        }

        public async override UniTask TriggerEvent(string eventName)
        {
            // Disabled for every event; it is re-enabled only after the first and second
            // wrong-answer feedback, and an unknown event name leaves it disabled.
            _playToggle.interactable = false;

            switch (eventName)
            {
                case "CorrectAnswerFeedback":
                    await CorrectAnswerFeedback();
                    break;
                case "WrongAnswerFeedbackOne":
                    await WrongAnswerFeedbackOne();
                    _playToggle.interactable = true;
                    break;
                case "WrongAnswerFeedbackTwo":
                    await WrongAnswerFeedbackTwo();
                    _playToggle.interactable = true;
                    break;
                case "WrongAnswerFeedbackThree":
                    await WrongAnswerFeedbackThree();
                    break;
            }
        }

        /// <summary>
        /// The audio is not awaited to completion; its duration is split evenly over the tiles,
        /// e.g. 1.5 s over 3 tiles gives each tile 0.5 s of Look before it returns to Idle.
        /// </summary>
        private async UniTask TileElongatedRead()
        {
            SoundPlayInstance instance = await _templatesAudioService.PlayAudio(Data.WholeWord.ElongatedAudioAddressableKey, null, MixerGroupNames.VO);
            float voiceTime = instance.Duration / _wordTileSequencer.ResponseSequence.Count;

            for (int i = 0; i < _wordTileSequencer.ResponseSequence.Count; i++)
            {
                _wordTileSequencer.ResponseSequence[i].InstancedTile.PlayAnimation(TilesAnimationType.Look);
                await UniTask.Delay(TimeSpan.FromSeconds(voiceTime));
                _wordTileSequencer.ResponseSequence[i].InstancedTile.PlayAnimation(TilesAnimationType.Idle);
            }
        }

        /// <summary>
        /// Reads the word tile by tile, merges the tiles into one whole-word tile that carries the
        /// normal audio key, then plays the global correct line to its end.
        /// </summary>
        private async UniTask CorrectAnswerFeedback()
        {
            await TileElongatedRead();
            await _wordTileSequencer.ActivateCorrectAnswerMerge(new TileTextData(Data.WholeWord.Text, Data.WholeWord.NormalAudioAddressableKey));
            await _templatesAudioService.PlayAudioUntilDone(CAF_GLOBAL_KEY);
        }

        /// <summary>
        /// Plays the segmented wrong playback and the first global line, then sends all tiles back
        /// so the learner can retry.
        /// </summary>
        private async UniTask WrongAnswerFeedbackOne()
        {
            await _wordTileSequencer.WrongAnswerSegmentedPlayBack(Data.WholeWord.Text);

            SoundPlayInstance planetInstance = await _templatesAudioService.PlayAudio(WAF1_GLOBAL_KEY);
            await _templatesAudioService.WaitUntilAudioIsDone(planetInstance);
        
            await _wordTileSequencer.ReturnAll();
        }
        
        /// <summary>
        /// Same as the first wrong-answer feedback, followed by the dataset line and the round's
        /// narrator elongated read after the tiles return.
        /// </summary>
        private async UniTask WrongAnswerFeedbackTwo()
        {
            await _wordTileSequencer.WrongAnswerSegmentedPlayBack(Data.WholeWord.Text);

            SoundPlayInstance planetInstance = await _templatesAudioService.PlayAudio(WAF2_GLOBAL_KEY);
            await _templatesAudioService.WaitUntilAudioIsDone(planetInstance);
        
            await _wordTileSequencer.ReturnAll();
        
            SoundPlayInstance verticalInstance = await _templatesAudioService.PlayAudio(WAF2_DATASET_KEY);
            await _templatesAudioService.WaitUntilAudioIsDone(verticalInstance);

            SoundPlayInstance instance = await _templatesAudioService.PlayAudio(_roundData.NarratorElongatedRead);
            await _templatesAudioService.WaitUntilAudioIsDone(instance);
        }
        
        /// <summary>
        /// Returns the tiles, places the correct phonemes itself, then ends with the same
        /// read-and-merge as a correct answer and its own global line on the VO mixer group.
        /// </summary>
        private async UniTask WrongAnswerFeedbackThree()
        {
            await _wordTileSequencer.WrongAnswerSegmentedPlayBack(Data.WholeWord.Text);
            await _wordTileSequencer.ReturnAll();
        
            SoundPlayInstance problemInstance = await _templatesAudioService.PlayAudio(WAF3_PROBLEM_KEY);
            await _templatesAudioService.WaitUntilAudioIsDone(problemInstance);

            await _wordTileSequencer.ForceCorrectAnswer(Data.SinglePhonemes);
            await TileElongatedRead();
            await _wordTileSequencer.ActivateCorrectAnswerMerge(new TileTextData(Data.WholeWord.Text, Data.WholeWord.NormalAudioAddressableKey));

            SoundPlayInstance instance = await _templatesAudioService.PlayAudio(WAF3_GLOBAL_KEY, null, MixerGroupNames.VO);
            await _templatesAudioService.WaitUntilAudioIsDone(instance);
        }

        private void OnTilesOrderChanged(IDragItem dragItem, IDropZone dropZone)
        {
            // The dragged item and zone are ignored; every change is reported with a null
            // argument.
            InvokeOnInputChange(null);
        }

        private void OnGameBlockEvent(bool isBlocking)
        {
            // While blocking, all drag-and-drop interaction is off.
            _dragAndDropService.Interactable = !isBlocking;
        }

        private void OnDestroy()
        {
            // Removes the callbacks and listeners that OnInit added.
            _gameBlockEvent?.DeRegister(OnGameBlockEvent);
            _dragAndDropService.UnregisterInputChangedCallback(OnTilesOrderChanged);
            _wordTileSequencer.TileSequencerRefreshed -= OnWordTileSequencerRefreshed;
            
            _playToggle.onValueChanged.RemoveListener(OnPlayToggle);
        }
    }
}
