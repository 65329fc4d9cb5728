/*
 * Runs one silent-e word-building round: the player drags phoneme tiles into a split tile
 * sequencer, and this controller checks the assembled word and plays feedback. OnInit reads the
 * round data, registers a raycast drag-and-drop schema, and initializes the sequencer with the
 * single phonemes followed by the distractors. After that, each drag or drop notifies the base
 * class through InvokeOnInputChange. IsInputValid refreshes the sequencer's response list, and
 * IsCorrect compares the joined tile text with the whole word. The play toggle and the answer
 * check share _playVoCancellationTokenSource and the game block event: starting playback blocks
 * dragging, and IsCorrect can cancel the playback and take over that block.
 */
using System;
using System.Linq;
using System.Threading;
using CYDAVIK.AudioService;
using CYDAVIK.EventsFramework;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.WordLayouts.TileComponents;
using CYDAVIK.WordLayouts.TileComponents.Anchors;
using CYDAVIK.WordLayouts.DragAndDropSchemas.Raycast;
using CYDAVIK.WordLayouts.RoundControllers.WordBuilder;
using CYDAVIK.WordLayouts.Widgets.Interfaces;
using CYDAVIK.WordLayouts.Widgets.SilentEWordBuilder.TileComponents;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using CYDAVIK.CameraUtilities.API.Enums;
using System.Collections.Generic;
using CYDAVIK.ApplicationFramework;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplatesCommon.Services;

namespace CYDAVIK.WordLayouts.Widgets.SilentEWordBuilder
{
    public class SilentEWordBuilderWorkspaceController : WorkspaceController<SilentEWordBuilderWorkspaceData>, IBuilderTemplatesWorkspaceController
    {
        /// <summary>
        /// Keys passed to the audio service: the play-button prompt, the correct-answer line, and
        /// the lines for each wrong-answer feedback tier.
        /// </summary>
        private const string PlayButtonVoKey = "WordBuilder_PlayButton";
        private const string CafGlobalKey = "WordBuilder_CAF_Global";
        private const string Waf1GlobalKey = "WordBuilder_WAF1_Global";
        private const string Waf2GlobalKey = "WordBuilder_WAF2_Global";
        private const string Waf2DatasetKey = "WordBuilder_WAF2_Dataset";
        private const string Waf3GlobalKey = "WordBuilder_WAF3_Global";
        private const string Waf3ProblemKey = "WordBuilder_WAF3_Problem";

        /// <summary>
        /// Owns the placed tiles; ResponseSequence is read again on every check, so its contents
        /// can change between calls.
        /// </summary>
        [SerializeField] private SplitTileSequencer _splitTileSequencer;

        /// <summary>
        /// Shown only while at least one tile is placed, and reset to off after every sequencer
        /// refresh.
        /// </summary>
        [SerializeField] private Toggle _playToggle;
        
        //Injectable Fields
        [SerializeField] private float _dragItemReturnTime;
        /// <summary>
        /// Raised with true or false to block or unblock input; this controller also listens to it
        /// and switches drag interactivity to match.
        /// </summary>
        private GameBlockEvent _gameBlockEvent;
        private IDragAndDropService _dragAndDropService;
        private ITemplatesAudioService _templatesAudioService;
        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;
        private IStateContainer _stateContainer;
        private TemplatesRuntimeData.API.Services.IRuntimeDataService _runtimeDataService;

        //Data
        private WordBuilderRoundData _roundData;
        /// <summary>
        /// Non-null exactly while a play-toggle playback is running; it serves both as the re-entry
        /// guard and as the handle IsCorrect uses to stop playback.
        /// </summary>
        private CancellationTokenSource _playVoCancellationTokenSource;

        /// <summary>
        /// Zenject method injection; OnInit and OnDestroy dereference these fields, so injection
        /// must have completed before either runs.
        /// </summary>
        [Inject]
        private void SetDependencies(GameBlockEvent gameBlockEvent, IDragAndDropService dragAndDropService, ITemplatesAudioService templatesAudioService, ITemplateCameraUtilitiesProvider templateCameraUtilitiesProvider, IStateContainer stateContainer, TemplatesRuntimeData.API.Services.IRuntimeDataService runtimeDataService)
        {
            //Events
            _gameBlockEvent = gameBlockEvent;
            
            //Systems
            _dragAndDropService = dragAndDropService;
            _templatesAudioService = templatesAudioService;
            _cameraUtilitiesProvider = templateCameraUtilitiesProvider;
            _stateContainer = stateContainer;
            _runtimeDataService = runtimeDataService;
        }

        /// <summary>
        /// The toggle listener is added only after the sequencer has finished initializing, so
        /// playback cannot start before the tiles exist.
        /// </summary>
        protected override async UniTask OnInit()
        {
            _gameBlockEvent?.Register(OnGameBlockEvent);
            // Besides the workspace Data, this round data supplies NarratorElongatedRead, which is
            // used in the second wrong-answer tier.
            _roundData = WordBuilderRoundData.DeserializeRoundData(_stateContainer.Configuration.Data, _runtimeDataService.RuntimeData.Round);

            //Register DragAndDrop
            var dragAndDropRoot = _cameraUtilitiesProvider.GetRootParentTransformForCameraLayer("Drag2DOrthographic");
            // Tiles on the activity layer need a 2D raycaster on that camera before the raycast
            // schema can pick them up.
            _cameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer("Activity2DOrthographic", PhysicsRaycasterType.Raycaster2D);
            
            // Settings handed to the raycast schema; TweenTime comes from the serialized return
            // time.
            var raycastData = new RaycastConfiguration()
            {
                TweenTime = _dragItemReturnTime, 
                DragItemsFromInitialPointerPosition = false, 
                CanReplaceDropItems = false
            };
            
            _dragAndDropService.RegisterDragAndDropSchema<RaycastSchema>(dragAndDropRoot, raycastData);

            // Every drag-and-drop change is forwarded to the base class as an input change.
            _dragAndDropService.RegisterInputChangedCallback(OnTilesOrderChanged);

            _splitTileSequencer.TileSequencerRefreshed += OnSplitTileSequencerRefreshed;

            // A new list holds the tile pool, so Data's lists are not changed; single phonemes
            // come first and distractors after them.
            var listOfTextToPass = new List<TileTextData>(Data.SinglePhonemes);
            listOfTextToPass.AddRange(Data.DistractorsPhonemes);

            await _splitTileSequencer.Initialize(_dragAndDropService, listOfTextToPass);

            _playToggle.onValueChanged.AddListener(OnPlayToggle);
        }

        /// <summary>
        /// Setting isOn to false raises onValueChanged(false), which OnPlayToggle ignores, so a
        /// refresh never starts playback.
        /// </summary>
        private void OnSplitTileSequencerRefreshed(System.Collections.Generic.List<ITileAnchor> responseList)
        {
            _playToggle.gameObject.SetActive(_splitTileSequencer.ResponseSequence.Count > 0);
            _playToggle.isOn = false;
        }

        /// <summary>
        /// Plays the button prompt and then the sequencer's voice-over highlight, with input
        /// blocked for the whole playback.
        /// </summary>
        private async void OnPlayToggle(bool isToggled)
        {
            if (!isToggled)
            {
                return;
            }

            // A live token source means a playback is already running, so a second press does
            // nothing.
            if (_playVoCancellationTokenSource != null)
            {
                return;
            }

            // There is nothing to read when no tiles are placed.
            if (_splitTileSequencer.ResponseSequence.Count <= 0)
            {
                return;
            }

            // Blocks drag input for the whole playback; the matching unblock runs at the end unless
            // the answer check cancelled the playback and took over the block.
            _gameBlockEvent?.RaiseEvent(true);
            // The token is copied to a local because IsCorrect may dispose the source and null the
            // field while this method is still awaiting.
            _playVoCancellationTokenSource = new CancellationTokenSource();
            var token = _playVoCancellationTokenSource.Token;
            _playToggle.interactable = false;
            try
            {
                // Cancellation ends any of the three awaits early; the empty catch lets control
                // fall through to the shared cleanup below.
                var buttonAudio = await _templatesAudioService.PlayAudio(PlayButtonVoKey, cancellationToken: token).ConfigureAwait(true);
                await _templatesAudioService.WaitUntilAudioIsDone(buttonAudio, token);
            
                await _splitTileSequencer.VoiceOverHighlight(token);
            }
            catch (OperationCanceledException)
            {
            }

            // After a cancellation the toggle stays non-interactable, because the answer check now
            // controls it; `?.` covers the case where IsCorrect has already disposed and nulled
            // the source.
            _playToggle.isOn = false;
            _playToggle.interactable = !token.IsCancellationRequested;
            _playVoCancellationTokenSource?.Dispose();
            _playVoCancellationTokenSource = null;
            // The unblock runs only after a normal finish; a cancelled run leaves the block to the
            // answer flow.
            if (!token.IsCancellationRequested)
            {
                _gameBlockEvent?.RaiseEvent(false);
            }
        }

        /// <summary>
        /// The response list is rebuilt before counting, so validity reflects where the tiles are
        /// right now.
        /// </summary>
        public override bool IsInputValid()
        {
            _splitTileSequencer.RefreshResponseSequence();
            return _splitTileSequencer.ResponseSequence.Count > 0;
        }

        public override bool IsCorrect()
        {
            // Stops any running playback; its continuation in OnPlayToggle then sees the cancelled
            // token and skips the re-enable and the unblock.
            _playVoCancellationTokenSource?.Cancel();
            _playVoCancellationTokenSource?.Dispose();
            _playVoCancellationTokenSource = null;
            // Tile texts are joined in sequence order and compared without regard to case; for
            // example tiles "m","a","k","e" form "make", which matches "Make", while an extra
            // distractor tile makes the strings differ.
            return string.Equals(_splitTileSequencer.ResponseSequence.Aggregate(string.Empty, (current, t) => current + t.TileTextData.Text), Data.WholeWord.Text, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Readiness is decided entirely by the sequencer.
        /// </summary>
        public bool IsReadyToCheckAnswer()
        {
            return _splitTileSequencer.IsReadyToCheckAnswer;
        }

        private void OnTilesOrderChanged(IDragItem dragItem, IDropZone dropZone)
        {
            InvokeOnInputChange();
        }

        /// <summary>
        /// Blocking switches off the whole drag service, not single tiles.
        /// </summary>
        private void OnGameBlockEvent(bool isBlocking)
        {
            _dragAndDropService.Interactable = !isBlocking;
        }

        /// <summary>
        /// The toggle is disabled for every event. It is turned back on only after the first two
        /// wrong-answer tiers, and an unknown event name just leaves it disabled.
        /// </summary>
        public override async UniTask TriggerEvent(string eventName)
        {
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
        /// Plays the elongated whole-word audio and highlights each tile in step with it. The two
        /// silent-e tiles light up together as one step, so the duration is divided by Count-1. For
        /// example, with m, a, k, e, where a and e are the silent-e pair, and 1.5 s of audio: 4
        /// tiles give 3 steps of 0.5 s each (m, a+e, k), and e is skipped later through skipIndex.
        /// </summary>
        private async UniTask TileElongatedRead()
        {
            var wholeWordAudio = await _templatesAudioService.PlayAudio(Data.WholeWord.ElongatedAudioAddressableKey, group: MixerGroupNames.VO);
            var voiceTime = wholeWordAudio.Duration / (_splitTileSequencer.ResponseSequence.Count-1);
            int skipIndex = -1;
            for (int i = 0; i < _splitTileSequencer.ResponseSequence.Count; i++)
            {
                if (i != skipIndex) 
                {
                    // A silent-e tile expects its partner later in the sequence; the first later
                    // silent-e tile becomes the partner and is stored in skipIndex.
                    if (_splitTileSequencer.IsTileSilentE(_splitTileSequencer.ResponseSequence[i]))
                    {
                        //CHECK FOR 2 INDEXES IN ARRAY THAT CONTAIN SILENT LETTERS
                        for (int j = i + 1; j < _splitTileSequencer.ResponseSequence.Count; j++)
                        {
                            if (_splitTileSequencer.IsTileSilentE(_splitTileSequencer.ResponseSequence[j]))
                            {
                                skipIndex = j;
                                break;
                            }
                        }
                        // Both halves of the pair are outlined and animated at the same time, so
                        // they read as one sound.
                        _splitTileSequencer.ResponseSequence[i].InstancedTile.OuterLineActive = true;
                        _splitTileSequencer.ResponseSequence[skipIndex].InstancedTile.OuterLineActive = true;
                        _splitTileSequencer.ResponseSequence[i].InstancedTile.OutlineActive = true;
                        _splitTileSequencer.ResponseSequence[skipIndex].InstancedTile.OutlineActive = true;
                        _splitTileSequencer.ResponseSequence[i].InstancedTile.PlayAnimation(TilesAnimationType.ANSWEROPTIONFLOP);
                        _splitTileSequencer.ResponseSequence[skipIndex].InstancedTile.PlayAnimation(TilesAnimationType.ANSWEROPTIONFLOP);
                    
                        // Each highlighted step lasts one share of the audio before the tiles
                        // settle again.
                        await UniTask.Delay(TimeSpan.FromSeconds((double) new decimal(voiceTime)));
                        _splitTileSequencer.ResponseSequence[i].InstancedTile.PlayAnimation(TilesAnimationType.DROPTHUMP);
                        _splitTileSequencer.ResponseSequence[skipIndex].InstancedTile.PlayAnimation(TilesAnimationType.DROPTHUMP);
                        _splitTileSequencer.ResponseSequence[i].InstancedTile.OuterLineActive = false;
                        _splitTileSequencer.ResponseSequence[skipIndex].InstancedTile.OuterLineActive = false;
                        _splitTileSequencer.ResponseSequence[i].InstancedTile.OutlineActive = false;
                        _splitTileSequencer.ResponseSequence[skipIndex].InstancedTile.OutlineActive = false;
                    }
                    else
                    {
                        _splitTileSequencer.ResponseSequence[i].InstancedTile.OuterLineActive = true;
                        _splitTileSequencer.ResponseSequence[i].InstancedTile.OutlineActive = true;
                        _splitTileSequencer.ResponseSequence[i].InstancedTile.PlayAnimation(TilesAnimationType.ANSWEROPTIONFLOP);
                        
                        await UniTask.Delay(TimeSpan.FromSeconds((double) new decimal(voiceTime)));
                        _splitTileSequencer.ResponseSequence[i].InstancedTile.PlayAnimation(TilesAnimationType.DROPTHUMP);
                        _splitTileSequencer.ResponseSequence[i].InstancedTile.OuterLineActive = false;
                        _splitTileSequencer.ResponseSequence[i].InstancedTile.OutlineActive = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the placed tiles, merges them into a single whole-word tile carrying the
        /// normal-speed audio, and then plays the global correct-answer line.
        /// </summary>
        private async UniTask CorrectAnswerFeedback()
        {
            await TileElongatedRead();
            await _splitTileSequencer.ActivateCorrectAnswerMerge(new TileTextData(Data.WholeWord.Text, Data.WholeWord.NormalAudioAddressableKey));
            await _templatesAudioService.PlayAudioUntilDone(CafGlobalKey);
        }

        /// <summary>
        /// First tier: segmented playback of the attempt, then the WAF1 line, then every tile goes
        /// back to its starting position.
        /// </summary>
        private async UniTask WrongAnswerFeedbackOne()
        {
            await _splitTileSequencer.WrongAnswerSegmentedPlayBack(Data.WholeWord.Text);

            var wafAudio_1 = await _templatesAudioService.PlayAudio(Waf1GlobalKey).ConfigureAwait(true);
            await _templatesAudioService.WaitUntilAudioIsDone(wafAudio_1);
            await _splitTileSequencer.ReturnAll();
        }

        /// <summary>
        /// Second tier: same opening as tier one, followed by the dataset prompt and the narrator's
        /// elongated read from the round data, both played after the tiles have returned.
        /// </summary>
        private async UniTask WrongAnswerFeedbackTwo()
        {
            await _splitTileSequencer.WrongAnswerSegmentedPlayBack(Data.WholeWord.Text);

            var wafAudioPt1_2 = await _templatesAudioService.PlayAudio(Waf2GlobalKey).ConfigureAwait(true);
            await _templatesAudioService.WaitUntilAudioIsDone(wafAudioPt1_2);
            await _splitTileSequencer.ReturnAll();
            
            var wafAudioPt2_2 = await _templatesAudioService.PlayAudio(Waf2DatasetKey).ConfigureAwait(true);
            await _templatesAudioService.WaitUntilAudioIsDone(wafAudioPt2_2);

            var wafAudioPt3_2 = await _templatesAudioService.PlayAudio(_roundData.NarratorElongatedRead).ConfigureAwait(true);
            await _templatesAudioService.WaitUntilAudioIsDone(wafAudioPt3_2);
        }

        /// <summary>
        /// Third tier: returns the tiles, plays the problem line, places the correct single
        /// phonemes itself, and then ends like the correct-answer feedback but with the WAF3 line.
        /// </summary>
        private async UniTask WrongAnswerFeedbackThree()
        {
            await _splitTileSequencer.WrongAnswerSegmentedPlayBack(Data.WholeWord.Text);
            await _splitTileSequencer.ReturnAll();
            var wafAudio_3 = await _templatesAudioService.PlayAudio(Waf3ProblemKey).ConfigureAwait(true);
            await _templatesAudioService.WaitUntilAudioIsDone(wafAudio_3);
            await _splitTileSequencer.ForceCorrectAnswer(Data.SinglePhonemes);
            await TileElongatedRead();
            await _splitTileSequencer.ActivateCorrectAnswerMerge(new TileTextData(Data.WholeWord.Text, Data.WholeWord.NormalAudioAddressableKey));
            
            var wafAudioPt2_3 = await _templatesAudioService.PlayAudio(Waf3GlobalKey).ConfigureAwait(true);
            await _templatesAudioService.WaitUntilAudioIsDone(wafAudioPt2_3);
        }
        
        /// <summary>
        /// Undoes each subscription made in OnInit.
        /// </summary>
        private void OnDestroy()
        {
            _gameBlockEvent?.DeRegister(OnGameBlockEvent);
            _dragAndDropService.UnregisterInputChangedCallback(OnTilesOrderChanged);
            _splitTileSequencer.TileSequencerRefreshed -= OnSplitTileSequencerRefreshed;
            _playToggle.onValueChanged.RemoveListener(OnPlayToggle);
        }
    }
}
