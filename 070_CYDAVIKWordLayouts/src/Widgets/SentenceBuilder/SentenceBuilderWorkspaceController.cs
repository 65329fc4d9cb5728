/*
 * Runs one sentence-building round: it loads round data, registers a raycast drag-and-drop schema
 * and hands the tile sequencer the correct tiles followed by the distractors. While the player
 * drags tiles, the drag service's input callback reports each change, and the sequencer's refresh
 * event updates the play toggle and the first tile's capital letter. The answer check cancels
 * drags and any voice-over playback, appends punctuation to the last tile, and compares the
 * response with the correct sequence word by word. TriggerEvent then runs correct feedback or one
 * of three wrong-answer routines, which return tiles from the first mismatch onward. An injected
 * game block event switches drag interactivity off while the play toggle's voice-over runs.
 */
using System.Collections.Generic;
using System.Threading;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.Data;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using CYDAVIK.WordLayouts.DragAndDropSchemas.Raycast;
using CYDAVIK.WordLayouts.RoundControllers.SentenceBuilder;
using CYDAVIK.WordLayouts.TileComponents;
using CYDAVIK.WordLayouts.TileComponents.Anchors;
using CYDAVIK.WordLayouts.TileComponents.DropZones;
using CYDAVIK.WordLayouts.Utilities;
using CYDAVIK.WordLayouts.Widgets.SentenceBuilder.TileComponents;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.SentenceBuilder
{
    public sealed class SentenceBuilderWorkspaceController : WorkspaceController<SentenceBuilderWorkspaceData>
    {
        //Common TTS audio keys
        private const string PlayButtonVoKey = "SentenceBuilder_PlayButton";
        
        //CAF audio keys
        private const string CafGlobalKey = "SentenceBuilder_CAF_Global";
        
        //WAF 1 audio keys
        private const string Waf1GlobalKey = "SentenceBuilder_WAF1_Global";
        
        //WAF 2 audio keys
        private const string Waf2GlobalKey = "SentenceBuilder_WAF2_Global";
        
        //WAF 3 audio keys
        private const string  Waf3DatasetPart1Key = "SentenceBuilder_WAF3_Dataset_Part1";
        /// <summary>
        /// The dataset part-one key above is played in WrongAnswerFeedbackTwo, while these two
        /// global parts come before and after the forced correct answer in
        /// WrongAnswerFeedbackThree.
        /// </summary>
        private const string Waf3GlobalPart1Key = "SentenceBuilder_WAF3_Global_Part1";
        private const string Waf3GlobalPart2Key = "SentenceBuilder_WAF3_Global_Part2";

        /// <summary>
        /// Rebuilt with LayoutRebuilder when a returned tile's hidden origin slot is turned back
        /// on, so the tray lays itself out again at once.
        /// </summary>
        [SerializeField] private RectTransform _answerTrayTransform;
        [SerializeField] private SentenceTileSequencer _sentenceTileSequencer;
        [SerializeField] private Toggle _playSentenceToggle;
        /// <summary>
        /// Passed to the raycast schema as its TweenTime in OnInit.
        /// </summary>
        [SerializeField] private float _dragItemReturnTime;

        private GameBlockEvent _gameBlockEvent;
        private ApplicationFramework.IStateContainer _stateContainer;
        private IRuntimeDataService _runtimeDataService;
        private Mastery.DragAndDrop.Code.DragAndDropService.IDragAndDropService _dragAndDropService;
        private ITemplatesAudioService _templatesAudioService;
        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;

        /// <summary>
        /// Non-null while voice-over playback is running; OnPlayToggle uses it to refuse a second
        /// playback, and IsCorrect cancels and clears it.
        /// </summary>
        private CancellationTokenSource _playVoCancellationTokenSource;
        /// <summary>
        /// Supplies NarratorSegmentedReadAddressableKey, which only WrongAnswerFeedbackTwo plays.
        /// </summary>
        private SentenceBuilderRoundData _roundData;

        /// <summary>
        /// Zenject fills these through method injection; OnInit and every handler below rely on the
        /// fields being set.
        /// </summary>
        [Inject]
        private void SetDependencies(GameBlockEvent gameBlockEvent, ApplicationFramework.IStateContainer stateContainer, IRuntimeDataService runtimeDataService, Mastery.DragAndDrop.Code.DragAndDropService.IDragAndDropService dragAndDropService, ITemplatesAudioService templatesAudioService, ITemplateCameraUtilitiesProvider templateCameraUtilitiesProvider)
        {
            _gameBlockEvent = gameBlockEvent;
            _stateContainer = stateContainer;
            _runtimeDataService = runtimeDataService;
            _dragAndDropService = dragAndDropService;
            _templatesAudioService = templatesAudioService;
            _cameraUtilitiesProvider = templateCameraUtilitiesProvider;
        }

        protected override async UniTask OnInit()
        {
            // Null-conditional: without a game block event, drag interactivity is never switched
            // by blocking and playback raises nothing.
            _gameBlockEvent?.Register(OnGameBlockEvent);
            
            // Get Round Data
            _roundData = SentenceBuilderRoundData.DeserializeRoundData(_stateContainer.Configuration.Data, _runtimeDataService.RuntimeData.Round);
            
            // Dragged items are parented under the "Drag2DOrthographic" camera root, while the 2D
            // physics raycaster is added to the "Activity2DOrthographic" camera.
            var parentTransform = _cameraUtilitiesProvider.GetRootParentTransformForCameraLayer("Drag2DOrthographic");
            _cameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer("Activity2DOrthographic", PhysicsRaycasterType.Raycaster2D);

            var raycastSchemaConfigData = new RaycastConfiguration
            {
                TweenTime = _dragItemReturnTime,
                DragItemsFromInitialPointerPosition = false,
                CanReplaceDropItems = false
            };

            _dragAndDropService.RegisterDragAndDropSchema<RaycastSchema>(parentTransform, raycastSchemaConfigData);
            // Each drop change calls OnTilesOrderChanged, which only forwards to
            // InvokeOnInputChange.
            _dragAndDropService.RegisterInputChangedCallback(OnTilesOrderChanged);
            _sentenceTileSequencer.TileSequencerRefreshed += OnSentenceTileSequencerRefreshed;

            // A new list copies the correct tiles so AddRange does not append distractors to
            // Data.CorrectSequence itself.
            var tileDataList = new List<TileTextData>(Data.CorrectSequence);
            tileDataList.AddRange(Data.Distractors);

            await _sentenceTileSequencer.Initialize(tileDataList);

            // Added only after the sequencer has finished initializing, so no playback can be
            // requested before the tiles exist.
            _playSentenceToggle.onValueChanged.AddListener(OnPlayToggle);
        }

        /// <summary>
        /// Entries are in sentence order, so index 0 is the first word of the player's answer.
        /// </summary>
        private void OnSentenceTileSequencerRefreshed(List<ITileAnchor> responseList)
        {
            // The play button is shown only while at least one tile sits in the response.
            _playSentenceToggle.gameObject.SetActive(_sentenceTileSequencer.ResponseSequence.Count > 0);
            
            for (var i = 0; i < responseList.Count; i++)
            {
                var tile = responseList[i];
                // A null entry still uses up its index; if entry 0 is null, no tile is capitalized
                // on this refresh.
                if(tile == null) { continue; }
                
                // Hides the tile's slot in the tray while the tile is in the answer; ReturnTile
                // turns it back on.
                tile.GetDragComponent().OriginParent.gameObject.SetActive(false);

                // Resetting to the data text drops any capital or punctuation from an earlier
                // position, e.g. a tile moved from first to second place shows TileTextData.Text
                // again.
                tile.InstancedTile.Text = tile.TileTextData.Text;

                if (i == 0)
                {
                    tile.InstancedTile.Text = tile.TileTextData.Text.Capitalize();
                }
            }
        }

        private async void OnPlayToggle(bool isToggled)
        {
            // Only the switch to on starts playback; setting isOn to false later re-enters here
            // with false and returns.
            if(!isToggled) { return;}
            
            if(_playVoCancellationTokenSource != null) { return; }
            // Blocks dragging through OnGameBlockEvent for as long as playback runs.
            _gameBlockEvent?.RaiseEvent(true);
            
            _playVoCancellationTokenSource = new CancellationTokenSource();
            var token = _playVoCancellationTokenSource.Token;
            _playSentenceToggle.interactable = false;
            // If IsCorrect cancels this token mid-playback, only the toggle is turned off: the answer
            // check has taken over the game block, and TriggerEvent decides whether the toggle is
            // interactable.
            try
            {
                // Plays the button voice-over, waits for it to end, then highlights the tiles, all
                // under the same token.
                var audioInstance = await _templatesAudioService.PlayAudio(PlayButtonVoKey, cancellationToken: token).ConfigureAwait(true);
                await _templatesAudioService.WaitUntilAudioIsDone(audioInstance, token);
                await _sentenceTileSequencer.VoiceOverHighlight(token);
            }
            catch (System.OperationCanceledException)
            {
                _playSentenceToggle.isOn = false;
                return;
            }
            // Normal completion re-enables the toggle, clears the token source so the next press
            // can play, and lifts the block.
            _playSentenceToggle.isOn = false;
            _playSentenceToggle.interactable = true;
            
            _playVoCancellationTokenSource?.Dispose();
            _playVoCancellationTokenSource = null;
            _gameBlockEvent?.RaiseEvent(false);
        }
        
        public override bool IsInputValid() {
            // Check to ensure that the response sequence is not empty and that the layout is not updating
            _sentenceTileSequencer.RefreshResponseSequence();
            return _sentenceTileSequencer.ResponseSequence.Count > 0 && !_sentenceTileSequencer.IsUpdatingLayout;
        }

        public override bool IsCorrect()
        {
            // Cancel any active drag items before checking if the answer is correct
            _dragAndDropService.CancelActiveDrags();
            
            // Cancelling makes a running OnPlayToggle leave through its catch; clearing the field
            // lets a later press start playback again.
            _playVoCancellationTokenSource?.Cancel();
            _playVoCancellationTokenSource?.Dispose();
            _playVoCancellationTokenSource = null;
            
            //Force Punctuation - restore to WAF feedback if necessary
            if (_sentenceTileSequencer.ResponseSequence.Count >= 1)
            {
                // Punctuation is added before the length check, so an unfinished answer also shows
                // it: with four correct tiles and three placed, the third tile gets the
                // punctuation and the method returns false.
                AddPunctuation();
            }

            //Condition to determine if the lengths match - if not then user has not finished their sentence
            if (_sentenceTileSequencer.ResponseSequence.Count != Data.CorrectSequence.Count) { return false; }
            
            // Tiles are compared by position and the first mismatch returns false; ToLower
            // together with OrdinalIgnoreCase makes case never matter.
            for (int i = 0; i < Data.CorrectSequence.Count; i++)
            {
                // Both the expected text and the response have special characters removed, so
                // they are compared the same way.
                string correctTileText = Data.CorrectSequence[i].Text.RemoveSpecialCharacters().ToLower().Trim();
                // The response side reads InstancedTile.Text, which may carry the capital from the
                // refresh handler and the punctuation from AddPunctuation.
                string responseTileText = _sentenceTileSequencer.ResponseSequence[i].InstancedTile.Text.RemoveSpecialCharacters().ToLower();
                //Remove punctuation so we can compare better (in the past we had issues with punctuation being counted as a letter in comparison and it would fail)
                if (!string.Equals(correctTileText, responseTileText, System.StringComparison.OrdinalIgnoreCase)) { return false; }
            }
            
            return true;
        }

        /// <summary>
        /// Keeps the correct prefix and returns the rest: with correct A B C and response A C B D,
        /// index 1 mismatches, so C, B and D go back and A stays.
        /// </summary>
        private async UniTask ReturnIncorrectTiles()
        {
            // This function determines which tiles are incorrect in the answer zone and returns them to the tile tray

            if (_sentenceTileSequencer.ResponseSequence.Count <= 0)
            {
                return;
            }

            //Variable used to determine when a tile is incorrect (once the first tile is incorrect, we return all following tiles)
            var foundIncorrectTile = false;

            for (var i = 0; i < _sentenceTileSequencer.ResponseSequence.Count; i++)
            {
                // The cast gives null when the current drop zone is not a TileDropzone, and
                // ReturnTile then does nothing.
                var dropZone = _sentenceTileSequencer.ResponseSequence[i].GetDragComponent().CurrentDropZone as TileDropzone;

                // Tiles past the correct length are always returned.
                if (i >= Data.CorrectSequence.Count)
                {
                    foundIncorrectTile = true;
                }
                
                if (foundIncorrectTile)
                {
                    await ReturnTile(dropZone);
                    continue;
                }

                var correctTileText = Data.CorrectSequence[i].Text.ToLower();
                // Strips the punctuation AddPunctuation appended so the last tile can match its
                // data text.
                var responseTileText = _sentenceTileSequencer.ResponseSequence[i].InstancedTile.Text.Replace(Data.Punctuation, "").ToLower();

                if (!string.Equals(correctTileText, responseTileText, System.StringComparison.OrdinalIgnoreCase))
                {
                    foundIncorrectTile = true;
                    await ReturnTile(dropZone);
                }
            }

            // Refreshing afterwards lets ResponseSequence and the refresh handler reflect only the
            // tiles left in the answer.
            _sentenceTileSequencer.RefreshResponseSequence();
        }
        
        private async UniTask ReturnTile(TileDropzone tileDropzone)
        {
            if(tileDropzone == null) { return; }

            var tile = tileDropzone.TileAnchor;
            if (tile != null)
            {
                // The animation plays before the text is reset, which removes any capital or
                // punctuation the tile showed in the answer.
                await tile.InstancedTile.PlayAnimation(TilesAnimationType.ReturnToTileBank);
                tile.InstancedTile.Text = tile.TileTextData.Text;
            }

            // The hidden tray slot is turned back on and the tray rebuilt, so the layout includes
            // that slot again before the tile is sent back.
            if (tileDropzone.TileAnchor.GetDragComponent().OriginParent != null &&
                !tileDropzone.TileAnchor.GetDragComponent().OriginParent.gameObject.activeInHierarchy)
            {
                tileDropzone.TileAnchor.GetDragComponent().OriginParent.gameObject.SetActive(true);
                LayoutRebuilder.ForceRebuildLayoutImmediate(_answerTrayTransform);
            }

            await tileDropzone.ReturnTile(false);
        }

        /// <summary>
        /// <inheritdoc cref="IBaseWidgetController.TriggerEvent"/>
        /// </summary>
        public override async UniTask TriggerEvent(string eventName) 
        {
            // Disabled for every event; only the first and second wrong-answer routines enable it
            // again, so after correct feedback, the third wrong answer or an unknown event name it
            // stays off.
            _playSentenceToggle.interactable = false;
            switch (eventName)
            {
                case "CorrectAnswerFeedback":
                    await CorrectAnswerFeedback();
                    break;
                case "WrongAnswerFeedbackOne":
                    await WrongAnswerFeedbackOne();
                    _playSentenceToggle.interactable = true;
                    break;
                case "WrongAnswerFeedbackTwo":
                    await WrongAnswerFeedbackTwo();
                    _playSentenceToggle.interactable = true;
                    break;
                case "WrongAnswerFeedbackThree":
                    await WrongAnswerFeedbackThree();
                    break;
            }
        }
        
        private async UniTask CorrectAnswerFeedback()
        {
            // CancellationToken.None: the feedback playback cannot be cut short by this
            // controller.
            await _sentenceTileSequencer.SegmentedPlayBack(CancellationToken.None);
            
            var mainInstance = await _templatesAudioService.PlayAudio(CafGlobalKey).ConfigureAwait(true);
            await _templatesAudioService.WaitUntilAudioIsDone(mainInstance);
            
            // The sparkle sound plays on the SFX mixer group while every tile plays its Like
            // animation, and the method waits for both.
            var sparkleInstance = await _templatesAudioService.PlayAudio("SFXTileYay", null, MixerGroupNames.SFX, MultiPlayHandlingType.PlayMultiple);
            var tileAnimations = _sentenceTileSequencer.PlayAnimationForAllTiles(TilesAnimationType.Like);
            await UniTask.WhenAll(_templatesAudioService.WaitUntilAudioIsDone(sparkleInstance).AsUniTask(),
                tileAnimations);
        }
        
        private async UniTask WrongAnswerFeedbackOne()
        {
            await _sentenceTileSequencer.WrongAnswerPlayback(Data.CorrectSequence, CancellationToken.None);
            
            var mainInstance = await _templatesAudioService.PlayAudio(Waf1GlobalKey).ConfigureAwait(true);
            await _templatesAudioService.WaitUntilAudioIsDone(mainInstance);

            // Tiles return only after the global feedback audio has finished.
            await ReturnIncorrectTiles();
        }
        
        private async UniTask WrongAnswerFeedbackTwo()
        {
            await _sentenceTileSequencer.WrongAnswerPlayback(Data.CorrectSequence, CancellationToken.None);
            
            var mainInstance = await _templatesAudioService.PlayAudio(Waf2GlobalKey).ConfigureAwait(true);
            await _templatesAudioService.WaitUntilAudioIsDone(mainInstance);

            // After returning tiles, this level adds the dataset prompt and the narrator's
            // segmented read of the sentence.
            await ReturnIncorrectTiles();
            
            var datasetInstance = await _templatesAudioService.PlayAudio(Waf3DatasetPart1Key).ConfigureAwait(true);
            await _templatesAudioService.WaitUntilAudioIsDone(datasetInstance);
            
            var fullSentenceAudio = await _templatesAudioService.PlayAudio(_roundData.NarratorSegmentedReadAddressableKey).ConfigureAwait(true);
            await _templatesAudioService.WaitUntilAudioIsDone(fullSentenceAudio);
        }
        
        private async UniTask WrongAnswerFeedbackThree()
        {
            await _sentenceTileSequencer.WrongAnswerPlayback(Data.CorrectSequence, CancellationToken.None);

            await ReturnIncorrectTiles();
            
            var globalPartOneAudio = await _templatesAudioService.PlayAudio(Waf3GlobalPart1Key).ConfigureAwait(true);
            await _templatesAudioService.WaitUntilAudioIsDone(globalPartOneAudio);
            
            // The correct tiles are placed first, then AddPunctuation marks the new last tile
            // before the audio highlight.
            await _sentenceTileSequencer.ForceCorrectAnswer(Data.CorrectSequence);
            
            AddPunctuation();
            
            await _sentenceTileSequencer.AudioHighlight();

            var globalPartTwoAudio = await _templatesAudioService.PlayAudio(Waf3GlobalPart2Key).ConfigureAwait(true);
            await _templatesAudioService.WaitUntilAudioIsDone(globalPartTwoAudio);
        }
        
        private void AddPunctuation()
        {
            // [^1] takes the last element and throws on an empty list, so callers only come here
            // with at least one tile in the response.
            var lastTile = _sentenceTileSequencer.ResponseSequence[^1];
            if(lastTile == null) { return; }
            
            // Built from the data text rather than the shown text, so calling this twice does not
            // add the punctuation twice; on a one-word answer it also replaces the capital the
            // refresh handler gave the first tile.
            lastTile.InstancedTile.Text = lastTile.TileTextData.Text + Data.Punctuation;
        }

        private void OnTilesOrderChanged(IDragItem dragItem, IDropZone dropZone)
        {
            InvokeOnInputChange();
        }
        
        private void OnGameBlockEvent(bool isBlocking)
        {
            // Blocking turns dragging off and unblocking turns it back on.
            _dragAndDropService.Interactable = !isBlocking;
        }
        
        private void OnDestroy()
        {
            // Undoes each registration made in OnInit and the toggle listener.
            _gameBlockEvent?.DeRegister(OnGameBlockEvent);
            _dragAndDropService.UnregisterInputChangedCallback(OnTilesOrderChanged);
            _sentenceTileSequencer.TileSequencerRefreshed -= OnSentenceTileSequencerRefreshed;
            _playSentenceToggle.onValueChanged.RemoveListener(OnPlayToggle);
        }
        
        /// <summary>
        /// <inheritdoc cref="WorkspaceController{SentenceBuilderWorkspaceData}.GetWorkspaceValidationData"/>
        /// </summary>
        public override ActivityValidationData GetWorkspaceValidationData(JToken data)
        {
            var validationData = new ActivityValidationData();
            // Reads the raw JSON rather than Data and collects the audio key of every correct and
            // distractor tile.
            var workspaceData = data.ToObject<SentenceBuilderWorkspaceData>();
                
            foreach (var tileDataText in workspaceData.CorrectSequence)
            {
                validationData.AddAudioClip(tileDataText.AudioAddressableKey);
            }
                
            foreach (var tileDataText in workspaceData.Distractors)
            {
                validationData.AddAudioClip(tileDataText.AudioAddressableKey);
            }
                
            return validationData;
        }
    }
}
