/*
 * Runs a word-family building activity in which the player drags an onset tile onto a drop zone
 * beside a fixed rime tile to form each target word in turn. OnInit sets up camera raycasters, a
 * drag-and-drop schema and callbacks, then builds answers, draggable tiles, target (CA) tiles, the
 * drop zone and the rime tile through WordFamilyViewSetup. Drag and drop-zone callbacks keep
 * _currentDragTile and _isDragInDropZone up to date, and IsInputValid, isDragValid and IsCorrect
 * read them. StartNewSubRound moves to the next entry in _caTiles, and TriggerEvent runs the
 * feedback sequence named by its caller. The feedback sequences play narration, animations and
 * tile merges, and the final word or the third wrong answer rereads the finished words.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesGameLogic.API.Data;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.Reading.BlurtService;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.WordLayouts.Widgets.WordFamily.Tile;
using CYDAVIK.TemplatesRuntimeData.API.Data;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.WordFamily
{
    /// <summary>
    /// Typed against WordFamilyWorkspaceData, which supplies the narration keys and tile data read
    /// in OnInit and in the feedback methods.
    /// </summary>
    public class WordFamilyWorkspaceController : WorkspaceController<WordFamilyWorkspaceData>
    {
        public WordFamilyWorkspaceView _view;
        /// <summary>
        /// Index of the next CA tile to take. StartNewSubRound reads it and then increments it, so
        /// after n sub-rounds it equals n, and ReadAllCATiles uses it as a count of the tiles
        /// reached so far.
        /// </summary>
        private int _caTileIt = 0;

        protected GameBlockEvent _gameBlockEvent;
        protected IDragAndDropService _dragAndDropService;
        protected ITemplatesAudioService _audioService;
        protected IBlurtFactory _blurtFactory;
        protected ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;
        protected IRuntimeDataService _runtimeDataService;

        /// <summary>
        /// Filled in OnInit. ShowCorrectAnswer searches it by label to find the tile that matches
        /// each target word.
        /// </summary>
        private List<WordFamilyDragTile> _draggables = new List<WordFamilyDragTile>();
        private List<WordFamilyCATileInfo> _caTiles = new List<WordFamilyCATileInfo>();
        /// <summary>
        /// Target word for the current sub-round, set by StartNewSubRound and, while answers are
        /// shown, by ShowCorrectAnswer. IsCorrect, the prompts and the feedback all read it, so it
        /// must be set before any of them run.
        /// </summary>
        private WordFamilyCATileInfo _currentCATile;

        private IDropZone _dropZone;
        /// <summary>
        /// True while the pointer is over the drop zone, that is, between the zone's enter and exit
        /// callbacks.
        /// </summary>
        private bool _isDragInDropZone;

        /// <summary>
        /// Tile being dragged or placed. It is set on drag begin and on input change, and cleared
        /// on drag end, on continue round and on the final correct answer.
        /// </summary>
        private WordFamilyDragTile _currentDragTile;
        private WordFamilyRimeTile _familyTile;

        /// <summary>
        /// Valid only after StartNewSubRound has set _currentCATile.
        /// </summary>
        public string CurrentCATileAudio
        {
            get { return _currentCATile.AudioVO; }
        }

        public WordFamilyRimeTile FamilyTile
        {
            get { return _familyTile; }
        }

        /// <summary>
        /// Copied from Data in OnInit and spoken as the middle clip of RimeFamilyScentence.
        /// </summary>
        public string NarratorRimeVO { get; private set; }

        /// <summary>
        /// Raised once per correct sub-round in CorrectAnswerFeedback, after the word's audio and
        /// before the tile animations. ShowCorrectAnswer does not raise it.
        /// </summary>
        public event EventHandler OnCorrectAnswer;

        /// <summary>
        /// OnInit and the handlers use every service stored here, so injection must happen before
        /// OnInit runs.
        /// </summary>
        [Inject]
        public void InjectDependencies(GameBlockEvent gameBlockEvent, IDragAndDropService dragAndDropService, ITemplatesAudioService audioService, Reading.TilesService.ITileFactory tileFactory,
            IBlurtFactory blurtFactory, ITemplateCameraUtilitiesProvider cameraUtilitiesProvider, IRuntimeDataService runtimeDataService)
        {
            _gameBlockEvent = gameBlockEvent;
            _dragAndDropService = dragAndDropService;
            _audioService = audioService;
            _blurtFactory = blurtFactory;
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
            _runtimeDataService = runtimeDataService;
        }

        protected override async UniTask OnInit()
        {
            _view.OnInit(Data);

            // OnGameBlockEventTriggered toggles drag input and the rime tile. The event is raised
            // at the end of this method, once the rime tile exists.
            _gameBlockEvent.Register(OnGameBlockEventTriggered);

            NarratorRimeVO = Data.NarratorRimeTileVO;

            //Camera work.

            //Add a physics 3d raycaster to the activity 3d camera world.
            _cameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer("Activity3DPerspective", PhysicsRaycasterType.Raycaster3D);

            //Drag stuff.
            _cameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer("Drag3DPerspective", PhysicsRaycasterType.Raycaster3D);
            // Root transform of the Drag3DPerspective layer, passed to the schema registration
            // below.
            var transformParentForDragTraversal = _cameraUtilitiesProvider.GetRootParentTransformForCameraLayer("Drag3DPerspective");

            _dragAndDropService.RegisterDragAndDropSchema<WordFamilyDragAndDropSchema>(
                transformParentForDragTraversal,
                SetupConfiguration());

            // The handler records the reported item as the current drag tile and then notifies
            // input listeners.
            _dragAndDropService.RegisterInputChangedCallback(OnViewInputChange);

            _dragAndDropService.RegisterDragItemReturnedToOrigin(DragItemReturnHome);

            // Each setup step is awaited in turn, so callbacks are registered only on objects that
            // already exist.
            var viewSetup = new WordFamilyViewSetup(_cameraUtilitiesProvider, _dragAndDropService);

            // Setup the answers.
            await viewSetup.SetupAnswers(Data);

            // Setup Draggable Letters
            _draggables = await viewSetup.SetupDraggables(Data, _view);
            RegisterDraggables(_draggables);

            // Setup Main Character (CA) Tiles
            _caTiles = await viewSetup.SetupCATiles(Data, _view);

            // IsInputValid reads _dropZone.IsFull, so the zone must be created before input is
            // checked.
            _dropZone = await viewSetup.SetupDropZone(_view);
            RegisterDropCallBacks(_dropZone);

            _familyTile = await viewSetup.SetupRimeTile(Data, _view);
            _familyTile.clickEvent.AddListener(OnRimeButtonTapped);

            // Raised only after every tile and callback is in place.
            _gameBlockEvent.RaiseEvent(true);
        }

        private void RegisterDraggables(List<WordFamilyDragTile> dragTiles)
        {
            foreach (WordFamilyDragTile dragTile in dragTiles)
            {
                dragTile.RegisterOnDragBeginCallback(OnDragItemDragBegin);
                dragTile.RegisterOnDragEndCallback(OnDragItemDragEnd);
            }
        }

        private void RegisterDropCallBacks(IDropZone dropZone)
        {
            dropZone.RegisterOnPointerEnterCallback(OnDropZoneEnter);
            dropZone.RegisterOnPointerExitCallback(OnDropZoneExit);
        }

        /// <summary>
        /// Call at most once per CA tile; a call past the last one indexes beyond _caTiles and
        /// fails with ArgumentOutOfRangeException. Example: with three CA tiles, three calls select
        /// tiles 0, 1 and 2 and leave _caTileIt at 3.
        /// </summary>
        public async UniTask StartNewSubRound()
        {
            _currentCATile = _caTiles[_caTileIt];
            _caTileIt++;
        }

        public async UniTask PlaySubRoundPrompt(CancellationToken cancellationToken = default)
        {
            // Create prompt list
            List<string> promptAudio = new()
            {
                "WordFamiliesBuilder_Build",
                _currentCATile.NarratorVO
            };

            // Lock in sequence
            foreach (string audio in promptAudio)
            {
                // Cancellation is checked only between clips. The wait for the current clip is
                // given the token, and any later clips are skipped.
                if (cancellationToken.IsCancellationRequested)
                    return;

                var instance = await _audioService.PlayAudio(audio);
                await _audioService.WaitUntilAudioIsDone(instance, cancellationToken);
            }
        }

        /// <summary>
        /// Requires both a filled drop zone and a tracked tile. isDragValid instead checks that the
        /// pointer is over the zone while a tile is tracked.
        /// </summary>
        public override bool IsInputValid()
        {
            return _dropZone.IsFull && _currentDragTile != null;
        }

        public bool isDragValid()
        {
            return _isDragInDropZone && _currentDragTile != null;
        }

        /// <summary>
        /// Exact, case-sensitive string comparison of the dragged tile's label with the CA tile's
        /// answer. It assumes IsInputValid holds, because it dereferences _currentDragTile.
        /// </summary>
        public override bool IsCorrect()
        {
            return _currentDragTile.TileInfo.Label == _currentCATile.CorrectAnswer;
        }

        protected void OnRimeButtonTapped()
        {
            // Not awaited, so the say animation starts together with the clip.
            _audioService.PlayAudioUntilDone(Data.RimeTileVO);
            _familyTile.PlaySayWordAnimation();
        }

        protected void OnDropZoneEnter(IDropZone dropZone, PointerEventData pointerEventData)
        {
            _view.DropZoneImage.color = _view.DropZoneHighlight;
            Debug.Log($"is input valid is = {IsInputValid()}");
            _isDragInDropZone = true;
            // Listeners are notified after the flag changes, so isDragValid reads the new value.
            InvokeOnInputChange();
        }

        protected void OnDropZoneExit(IDropZone dropZone, PointerEventData pointerEventData)
        {
            _isDragInDropZone = false;
            // The flag is cleared before notifying, so listeners see the pointer as outside the
            // zone.
            InvokeOnInputChange();
            _view.DropZoneImage.color = _view.DropZoneColor;
        }

        protected void OnDragItemDragBegin(IDragItem dragItem, PointerEventData pointerEventData)
        {
            // The cast assumes every registered drag item is a WordFamilyDragTile. Moving the tile
            // to the drag layer puts it under that camera's raycaster while it moves.
            _currentDragTile = (WordFamilyDragTile)dragItem;

            _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer(
                "Drag3DPerspective",
                ((WordFamilyDragTile)dragItem).gameObject);
        }

        protected void OnDragItemDragEnd(IDragItem dragItem, PointerEventData pointerEventData)
        {
            _currentDragTile = null;
            _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer(
                "Activity3DPerspective",
                ((WordFamilyDragTile)dragItem).gameObject);
        }

        protected void OnViewInputChange(IDragItem dragItem, IDropZone dropZone)
        {
            _currentDragTile = (WordFamilyDragTile)dragItem;
            InvokeOnInputChange();
        }

        public bool IsFinalQuestion()
        {
            // Logs the index against the last valid index, for example "2 of 2" on the final tile
            // of three.
            Debug.Log($"final answer check - {_caTiles.IndexOf(_currentCATile)} of {_caTiles.Count - 1}");

            // Compares by reference with the last CA tile, so it also holds after
            // ShowCorrectAnswer has moved _currentCATile to the end.
            return (_caTiles[_caTiles.Count - 1] == _currentCATile);
        }

        public override async UniTask TriggerEvent(string eventName)
        {
            // Unknown event names match no case and complete without doing anything.
            switch (eventName)
            {
                case "CorrectAnswerFeedback":
                    await CorrectAnswerFeedback();
                    break;

                case "WrongAnswerFeedbackOne":
                    await WrongAnswerFeedbackOne();
                    break;

                case "WrongAnswerFeedbackTwo":
                    await WrongAnswerFeedbackTwo();
                    break;

                case "WrongAnswerFeedbackThree":
                    await WrongAnswerFeedbackThree();
                    break;
            }
        }

        public async UniTask CorrectAnswerFeedback()
        {
            // The order matters: the segments are narrated first, then the merge hides the drag
            // tile and shows the CA tile, and then the whole word is spoken.
            await ReadSubmittedSegment(_currentDragTile, _familyTile);
            await PoofCorrectAnswer();

            _currentCATile.PlaySayWordAnimation();
            await PlayAudioList(new List<string>()
            {
                _currentCATile.AudioVO,
            });

            // Not awaited, so the success sound overlaps the event and the tile animations that
            // follow.
            PlayAudioList(new List<string>()
            {
                "SFXCorrectSubmit"
            });
            

            OnCorrectAnswer?.Invoke(this, EventArgs.Empty);

            await AnimateTilesOnCorrectAnswer();

            // Moves the finished CA tile into the tray, then pauses one second before checking for
            // the final word.
            await _view.CATileTray.AssignToTray(_currentCATile.transform);
            await UniTask.Delay(TimeSpan.FromSeconds(1));

            // play full family CA Tiles
            if (IsFinalQuestion())
            {
                // On the final word, placed tiles are sent home and the tracked tile is cleared
                // before the rime banner and the summary play.
                _dragAndDropService.ReturnPlacedDragItemsToOrigin();
                _currentDragTile = null;

                _view.fadeInRimeBanner(_familyTile.Label);
                
                await FinalCorrectAnswerFeedback();
            }
        }

        private async UniTask FinalCorrectAnswerFeedback()
        {
            //Play correct answer sound
            PlayAudioList(new List<string>()
            {
                "SFXCorrectSubmit"
            });

            await RimeFamilyScentence();

            // _caTileIt equals the number of sub-rounds started, which after the last sub-round is
            // every CA tile. Example: with four CA tiles _caTileIt is 4, so tiles 0 to 3 are read.
            await ReadAllCATiles(_caTileIt);
        }

        private async UniTask ReadAllCATiles(int upTo)
        {
            // Each word is spoken and awaited before the next one. upTo must not exceed
            // _caTiles.Count.
            for (int i = 0; i < upTo; i++)
            {
                WordFamilyCATileInfo tile = _caTiles[i];

                tile.PlaySayWordAnimation();
                await PlayAudioList(new List<string>()
                {
                    tile.AudioVO,
                });
            }
        }

        /// <summary>
        /// The tile animations start together without waiting; only the rime tile's animation is
        /// awaited.
        /// </summary>
        private async UniTask AnimateTilesOnCorrectAnswer()
        {
            // play correct answer animation for words
            foreach (WordFamilyCATileInfo tile in _caTiles)
            {
                tile.PlayCorrectAnswerAnimation();
            }

            _currentDragTile.TileInfo.PlayCorrectAnswerAnimation();

            // play full rime sentence animation
            await _familyTile.PlayCorrectAnswerAnimation();
        }

        /// <summary>
        /// The first two wrong-answer levels share the segment reading and WrongAnswerCommon. They
        /// differ only in the opening clip, and both then repeat the build prompt for the same
        /// word.
        /// </summary>
        private async UniTask WrongAnswerFeedbackOne()
        {
            await ReadSubmittedSegment(_currentDragTile, _familyTile);

            await WrongAnswerCommon();

            await PlayAudioList(new List<string>()
                {
                    "WordFamiliesBuilder_WAF1_Global",
                    "WordFamiliesBuilder_Build",
                    _currentCATile.NarratorVO,
                }
            );
        }

        private async UniTask WrongAnswerFeedbackTwo()
        {
            await ReadSubmittedSegment(_currentDragTile, _familyTile);

            await WrongAnswerCommon();

            await PlayAudioList(new List<string>()
                {
                    "WordFamiliesBuilder_WAF2_Global",
                    "WordFamiliesBuilder_Build",
                    _currentCATile.NarratorVO,
                }
            );
        }

        /// <summary>
        /// The third level does not prompt again. It resets the board, then rereads the rime
        /// sentence and the words already finished.
        /// </summary>
        private async UniTask WrongAnswerFeedbackThree()
        {
            await ReadSubmittedSegment(_currentDragTile, _familyTile);

            await WrongAnswerCommon();

            await _audioService.PlayAudioUntilDone("WordFamiliesBuilder_WAF3_Global");

            // Return current answer to start
            _view.DropZoneImage.color = _view.DropZoneColor;
            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            await UniTask.Delay(TimeSpan.FromSeconds(1));

            // Play all CA Tiles so user can reread them.
            await RimeFamilyScentence();
            // Example: in the third sub-round _caTileIt is 3, so 2 is passed and the two finished
            // words at indexes 0 and 1 are read, leaving out the current unfinished one.
            await ReadAllCATiles(_caTileIt - 1); // upTo is - 1 because the _caTileIt has already incremented by then
        }

        /// <summary>
        /// Shared by all wrong-answer levels. The incorrect sound is not awaited, and placed tiles
        /// are sent home only after the animation delay.
        /// </summary>
        private async UniTask WrongAnswerCommon()
        {
            // Play incorrect answer sound
            PlayAudioList(new List<string>()
            {
                "SFXIncorrectSubmit"
            });

            // play wrong animation
            _currentDragTile.TileInfo.PlayWrongAnswerAnimation();
            _familyTile.PlayWrongAnswerAnimation();

            await UniTask.Delay(TimeSpan.FromSeconds(3)); // delay to finish animation

            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
        }

        /// <summary>
        /// Completes every remaining word, starting at the current CA tile. For each one it finds
        /// the draggable whose label equals the answer, tweens it to the drop zone and runs the
        /// same merge and narration as a correct answer. A matching draggable must exist for each
        /// remaining word, because Find returns null otherwise.
        /// </summary>
        public override async UniTask ShowCorrectAnswer()
        {
            await UniTask.Delay(TimeSpan.FromSeconds(1));
            var currentIndex = _caTiles.IndexOf(_currentCATile);

            //Go through all CA tiles and move them into the work space.
            for (int i = currentIndex; i < _caTiles.Count; i++)
            {
                _currentCATile = _caTiles[i];

                //Assign the draggable here to the CA tile...
                _currentDragTile = _draggables.Find(item => item.TileInfo.Label == _currentCATile.CorrectAnswer);

                await _view.TweenTileToLocation(_currentDragTile.transform, _view.DropZone.position);

                await ReadSubmittedSegment(_currentDragTile, _familyTile);
                await PoofCorrectAnswer();

                _currentCATile.PlaySayWordAnimation();
                await PlayAudioList(new List<string>()
                {
                    _currentCATile.AudioVO,
                });

                await UniTask.Delay(TimeSpan.FromSeconds(1));

                await _view.CATileTray.AssignToTray(_currentCATile.transform);

                // The board is reset between words but not after the last one, so the final merge
                // stays on screen. OnContinueRound returns an already completed task, so it is not
                // awaited.
                if (i < _caTiles.Count - 1)
                {
                    OnContinueRound();
                }
            }
        }

        /// <summary>
        /// After the merge tween it hides the drag tile, the drop zone and the rime parent and
        /// shows the CA tile. OnContinueRound or OnReset turn the zone and the rime parent back on.
        /// </summary>
        private async UniTask PoofCorrectAnswer()
        {
            await _view.TweenTileMerge(_currentDragTile.transform, _familyTile.transform);

            _currentDragTile.gameObject.SetActive(false);
            _view.DropZone.gameObject.SetActive(false);
            _view.RimeTileParent.gameObject.SetActive(false);

            //Ensure it is back in place.
            _familyTile.transform.localPosition = Vector3.zero;

            // Not awaited, so the join sound plays alongside the morph effect.
            PlayAudioList(new List<string>()
            {
                "WordFamiliesBuilder_tileJoin_sfx"
            });

            _currentCATile.gameObject.SetActive(true);
            await _view.MorphEffectActivateion();
        }

        /// <summary>
        /// Plays the onset clip and then the rime clip, each with its say animation. Both are
        /// awaited, so the two sounds never overlap.
        /// </summary>
        private async UniTask ReadSubmittedSegment(WordFamilyDragTile submitTile, WordFamilyRimeTile rimeTile)
        {
            submitTile.TileInfo.PlaySayWordAnimation();
            await PlayAudioList(new List<string>()
                {
                    submitTile.TileInfo.AudioVO,
                });

            rimeTile.PlaySayWordAnimation();
            await PlayAudioList(new List<string>()
                {
                    rimeTile.AudioVO,
                });
        }

        /// <summary>
        /// Re-enables what PoofCorrectAnswer hid and clears the tracked tile for the next word.
        /// </summary>
        public UniTask OnContinueRound()
        {
            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            _view.DropZone.gameObject.SetActive(true);
            _view.RimeTileParent.gameObject.SetActive(true);
            _view.DropZoneImage.color = _view.DropZoneColor;
            _currentDragTile = null;

            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Unlike OnContinueRound, it also cancels drags in progress and re-centres the rime tile.
        /// It leaves _currentDragTile and the sub-round progress unchanged.
        /// </summary>
        public override UniTask OnReset()
        {
            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            _dragAndDropService.CancelActiveDrags();
            _view.DropZone.gameObject.SetActive(true);
            _view.RimeTileParent.gameObject.SetActive(true);
            _view.DropZoneImage.color = _view.DropZoneColor;

            _familyTile.transform.localPosition = Vector3.zero;

            return UniTask.CompletedTask;
        }
        
        /// <summary>
        /// Plays three clips in sequence, with the dataset's narrated rime in the middle.
        /// </summary>
        private async UniTask RimeFamilyScentence()
        {
            await PlayAudioList(new List<string>
            {
                "WordFamiliesBuilder_WAF3_Dataset_2a",
                NarratorRimeVO,
                "WordFamiliesBuilder_WAF3_Dataset_2c", 
            });
        }

        /// <summary>
        /// Awaiting each clip in turn plays the list back to back. Callers that drop the returned
        /// task let the list run alongside their later steps.
        /// </summary>
        private async UniTask PlayAudioList(List<string> audioStrings)
        {
            foreach (var audioString in audioStrings)
            {
                await _audioService.PlayAudioUntilDone(audioString);
            }
        }

        /// <summary>
        /// Runs when the service sends an item home, so a returned tile also leaves the drag layer,
        /// not only one whose drag has ended.
        /// </summary>
        protected void DragItemReturnHome(IDragItem dragItem)
        {
            //Ensure that the drag object is back in the perspective of the activity.
            _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer(
                "Activity3DPerspective",
                ((WordFamilyDragTile)dragItem).gameObject);
        }

        /// <summary>
        /// Blocking disables both dragging and tapping the rime tile; unblocking re-enables both.
        /// </summary>
        protected virtual void OnGameBlockEventTriggered(bool isBlocking)
        {
            _dragAndDropService.Interactable = !isBlocking;
            _familyTile.interactable = !isBlocking;
        }

        private WordFamilyRaycastSchemaConfiguration SetupConfiguration()
        {
            return new WordFamilyRaycastSchemaConfiguration();
        }
    }
}
